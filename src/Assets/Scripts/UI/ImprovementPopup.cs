/*
 * Spawns the improvement popup from its prefab and fills the icon, title and text from the deck
 * definition. DoRoutine plays the improvement sound and waits frame by frame until the popup is
 * destroyed, which AnimatedPopup does when its Hide animation ends. A caller that yields on
 * DoRoutine therefore resumes only after the popup closes. SpawnDry plays the ding instead and
 * returns at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// A parish improvement: announced when its deck unlocks, or shown again ("dry") from the parish view.
public class ImprovementPopup : AnimatedPopup
{
    public Image icon;
    public Text title;
    public Text description;

    public static IEnumerator DoRoutine(Game game, GameDeckDefinition deck)
    {
        ImprovementPopup popup = Spawn(game.rt, deck);
        game.sounds.PlayImprovement();
        while (popup != null)
        {
            yield return null;
        }
    }

    public static ImprovementPopup SpawnDry(RectTransform parent, GameDeckDefinition deck)
    {
        ImprovementPopup popup = Spawn(parent, deck);
        Game.Get().sounds.PlayImprovementDing();
        return popup;
    }

    static ImprovementPopup Spawn(RectTransform parent, GameDeckDefinition deck)
    {
        GameObject prefab = Game.Get().uiPrefabs.ImprovementPopupPrefab;
        GameObject go = Instantiate(prefab, parent);
        ImprovementPopup popup = go.GetComponent<ImprovementPopup>();
        popup.icon.sprite = deck.icon;
        popup.title.text = deck.improvementName;
        popup.description.text = deck.unlockMessage;
        return popup;
    }
}
