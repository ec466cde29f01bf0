/*
 * A Unity cheat panel that copies game state into its toggles and gold text every frame and writes
 * player edits back into the game. Spawn builds the prefab under game.rt and calls Initialize,
 * which must store the Game before Update reads it. Ending the day or season, forcing a mission,
 * or pressing back destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

// Cheat screen for the player to modify state.
public class CheatsScreen : MonoBehaviour
{
    // Cheats:
        // Toggle god mode.
        public Toggle godModeToggle;
        // Show gold.
        public Text goldValue;
        // Set the mission state.
        public ToggleGroup parishState;
        /// <summary>
        /// Toggle index i is the mission index passed to ForceActiveMission, so order must match.
        /// </summary>
        public Toggle[] parishStates;
        // Set the bonus state.
        public ToggleGroup insightState;
        /// <summary>
        /// Each index is cast to BonusManager.Insight, so element i must match enum value i.
        /// </summary>
        public Toggle[] insightStates;

    private Game game;

    public static CheatsScreen Spawn()
    {
        Game game = Game.Get();
        GameObject cheatsScreen = Instantiate(
            game.uiPrefabs.CheatsPrefab,
            game.rt);
        CheatsScreen instance = cheatsScreen.GetComponent<CheatsScreen>();
        instance.Initialize(Game.Get());
        return instance;
    }

    // Setup the UI components.
    public void Initialize(Game game)
    {
        this.game = game;
        // Update runs once while the object is inactive, so the controls show the current state
        // before the panel appears.
        gameObject.SetActive(false);
        Update();
        gameObject.SetActive(true);
    }

    // Updates the UI every frame.
    public void Update() {
        godModeToggle.isOn = GARROTIX.Cheats.ignoreOutcomeDeltas;
        goldValue.text = "" + game.purse.goldCoins;
        int activeParish = game.missions.activeQuestIdx;
        for (int i = 0; i < parishStates.Length; ++i) {
            // An activeQuestIdx of -1 turns every toggle off; 2 turns on only the third.
            parishStates[i].isOn = (activeParish != -1) && i == activeParish;
        }
        int activeInsight = (int) game.bonuses.insight;
        for (int i = 0; i < insightStates.Length; ++i) {
            insightStates[i].isOn = i == activeInsight;
        }
    }

    // End this day's timing.
    public void OnEndDay() {
        Destroy(gameObject);
        game.time.JumpToEndOfWork();
    }

    // Jump into next season.
    public void OnEndSeason() {
        Destroy(gameObject);
        GARROTIX.Cheats.EndSeason(game);
    }

    // Turn god mode on or off.
    public void OnGodModeToggle(bool isEnabled) {
        GARROTIX.Cheats.ignoreOutcomeDeltas = isEnabled;
    }

    // Add gold.
    public void OnDeltaGold(int delta) {
        game.purse.AddTransaction(
            "Cheater",
            delta,
            "Cheats",
            true);
    }

    // Change the mission state.
    public void OnParishStateChange() {
        int oldState = game.missions.activeQuestIdx;
        // With no active toggle this is null, which matches no entry, so nothing changes.
        Toggle activeToggle = parishState.ActiveToggles().FirstOrDefault();
        for (int i = 0; i < parishStates.Length; ++i) {
            // Skipping oldState stops the current mission from being forced again when the toggle
            // merely reflects it.
            if (activeToggle == parishStates[i] && i != oldState) {
                Debug.LogWarning("[Cheats] Making " + i + " active mission.");
                game.missions.ForceActiveMission(i);
                Destroy(gameObject);
                break;
            }
        }
    }

    // Change the insight state.
    public void OnInsightStateChange() {
        Toggle activeToggle = insightState.ActiveToggles().FirstOrDefault();
        for (int i = 0; i < insightStates.Length; ++i) {
            if (activeToggle == insightStates[i]) {
                // Index 1 becomes the Insight value 1.
                game.bonuses.SetInsightLevel((GARROTIX.BonusManager.Insight) i);
                break;
            }
        }
    }

    // Back to paused state.
    public void OnBackButton()
    {
        Destroy(gameObject);
    }
}
