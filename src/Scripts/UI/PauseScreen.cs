/*
 * Pause menu shown over the game. Spawn instantiates the prefab, then Initialize pauses game time
 * unless it was already paused, sets the sound icon, shows developer tools by cheat flags and
 * locks destructive buttons early in the game. OnResume undoes the pause only if this screen
 * caused it, runs the close callback and completes the in-game menu tutorial. The static Instance,
 * set in Awake and cleared in OnDestroy, lets other code see whether the menu is open.
 */
using GARROTIX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class PauseScreen : MonoBehaviour, SOLDANO.BackKeyReceiver
{
    public static PauseScreen Instance { get; protected set; }
    public RectTransform devToolsPanel;
    public Button flagASinBtn;
    public Button cheatsBtn;
    [Space(20)]
    public Image soundSprite;
    public Sprite soundEnabled;
    public Sprite soundMuted;
    [Space(20)]
    public GameObject notifications;

    private UnityAction callback;
    private Game game;
    /// <summary>
    /// Set to false when time was already paused on opening, so resuming never unpauses time that
    /// something else paused.
    /// </summary>
    private bool timeWasRunning = true;

    /// <summary>
    /// Awake runs inside Instantiate, so Instance and back-key registration exist before Initialize
    /// runs and the callback is stored.
    /// </summary>
    public static PauseScreen Spawn(Game game, RectTransform parent, UnityAction onClosed = null)
    {
        GameObject prefab = game.uiPrefabs.PauseScreenPrefab;
        GameObject go = Instantiate(prefab, parent);
        PauseScreen screen = go.GetComponent<PauseScreen>();
        screen.Initialize(game);
        screen.callback = onClosed;
        return screen;
    }

    private void Awake()
    {
        Instance = this;
        SOLDANO.BackStack.Register(this);
    }

    private void Initialize(Game game)
    {
        this.game = game;

        GameTime time = game.time;
        if (time.isPaused)
        {
            timeWasRunning = false;
        }
        else
        {
            time.SetPaused(true);
        }

        if (!game.sounds.muted)
        {
            soundSprite.sprite = soundEnabled;
        }
        else
        {
            soundSprite.sprite = soundMuted;
        }

        SetDeveloperStatus();
        OnRefreshNotifications();

        // tutorial blocks destructive options from the beginning of the game
        Tutorials tutorials = game.tutorials;
        // IsPlayed also returns true while tutorials are disabled by cheat, which leaves both
        // buttons usable.
        if (!tutorials.IsPlayed(Tutorials.Step.FirstNewSeason) && !Cheats.cheatMenu)
        {
            GameObject suicide = transform.Find("CenterButtons/SuicideBtn").GetComponent<Button>().gameObject;
            GameObject reset = transform.Find("BottomButtons/HardResetBtn").GetComponent<Button>().gameObject;
            suicide.GetComponent<Button>().interactable = false;
            reset.GetComponent<Button>().interactable = false;
        }
    }

    public void OnResume()
    {
        game.sounds.PlayButtonTap();
        // Unity's Destroy takes effect at the end of the frame, so the rest of this method still
        // runs.
        Destroy(gameObject);
        if (timeWasRunning)
        {
            Game.Get().time.SetPaused(false);
        }
        if (callback != null)
        {
            callback.Invoke();
        }
        Tutorials tutorials = game.tutorials;
        // Completing InGameMenuTutorial is what ends CallbackEngine's clock tutorial wait.
        if (!tutorials.IsPlayed(Tutorials.Step.InGameMenuTutorial))
        {
            tutorials.Complete(Tutorials.Step.InGameMenuTutorial);
        }

    }

    public void CommitSuicide()
    {
        game.sounds.PlayButtonTap();
        Destroy(gameObject);
        // Resets the confessionary's current card before ending the run with the Suicide reason.
        game.confessionary.card.Reset();
        game.loop.EndGame("Suicide");
    }

    public void OnAchievementsClicked()
    {
        game.sounds.PlayButtonTap();
        // Passes OnRefreshNotifications so the badge is checked again when the achievements view
        // calls back.
        AchievementView.Spawn(game.rt, OnRefreshNotifications);
    }

    void OnRefreshNotifications()
    {
        bool hasNotifications = AchievementNotificationCounter.HasUnseenAchievements(game);
        notifications.SetActive(hasNotifications);
    }

    public void OnSocialButton()
    {
        game.sounds.PlayButtonTap();
        SocialPopup.Spawn(game.rt);
    }

    public void OnSoundToggle()
    {
        game.sounds.SetMuted(!game.sounds.muted);
        game.sounds.PlayButtonTap();
        if (!game.sounds.muted)
        {
            soundSprite.sprite = soundEnabled;
        }
        else
        {
            soundSprite.sprite = soundMuted;
        }
    }

    public void OnHardReset()
    {
        game.sounds.PlayButtonTap();
        // Nothing happens until the popup's confirm action runs. Then the save is hard reset and
        // the active scene is reloaded by its build index.
        HardResetConfirmationPopup.Spawn(game.rt, () =>
        {
            Destroy(gameObject);
            SaveManager.HardReset(game);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        });
    }

    public void SetDeveloperStatus()
    {
        // The dev panel shows if either flag is set, and each button then follows its own flag.
        if (!Cheats.cheatMenu && !Cheats.allowSinReporting)
        {
            devToolsPanel.gameObject.SetActive(false);
        }
        else
        {
            devToolsPanel.gameObject.SetActive(true);
            cheatsBtn.gameObject.SetActive(Cheats.cheatMenu);
            flagASinBtn.gameObject.SetActive(Cheats.allowSinReporting);
        }
    }

    public void OnFlagASin()
    {
        game.sounds.PlayButtonTap();
        SituationWatcherView.Spawn();
    }

    public void OnCheats()
    {
        game.sounds.PlayButtonTap();
        CheatsScreen.Spawn();
    }

    void OnDestroy()
    {
        Instance = null;
        SOLDANO.BackStack.Unregister(this);
    }

    public void AndroidBackKey()
    {
        OnResume();
    }
}
