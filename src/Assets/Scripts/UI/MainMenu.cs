/*
 * The main menu, which also works as a book of past game history entries. Populate splits the
 * entries into pages of seven, alternates the two page prefabs, and adds an empty filler page
 * before and after. It then sets the sound icon, scrolls to the right end and starts the menu
 * environment sound. The button handlers open the achievements, credits and social views, toggle
 * mute, and start a new game by resetting time, raising the season-start event and fading the menu
 * out before unpausing. The menu registers with the back stack in Awake and unregisters on
 * destroy, and the back key asks for exit confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainMenu : MonoBehaviour, SOLDANO.BackKeyReceiver
{
    public GameObject PageOdd;
    public GameObject PageEven;

    [Space(20)]
    public CanvasGroup group;
    public ScrollRect scroller;
    public RectTransform pageParent;

    [Space(20)]
    public Image soundSprite;
    public Sprite soundEnabled;
    public Sprite soundMuted;

    [Space(20)]
    public GameObject notifications;

    Game game;
    GameHistory history;

    public static MainMenu Spawn(Game game, RectTransform parent, bool deathRedirect = true)
    {
        GameObject prefab = game.uiPrefabs.MainMenuPrefab;
        GameObject menuObj = GameObject.Instantiate(prefab, parent);
        MainMenu mainMenu = menuObj.GetComponent<MainMenu>();

        mainMenu.Populate(game, deathRedirect);
        return mainMenu;
    }

    void Awake()
    {
        // Register ourselves as a back key receiver.
        SOLDANO.BackStack.Register(this);
    }

    private void Populate(Game game, bool deathRedirect)
    {
        this.game = game;
        history = game.time.history;

        // Make the total number of pages to fit needed entries.
        int totalPages = 0;
        int totalEntries = history.entries.Count;
        // Ceiling division: 14 entries give 2 pages, 15 give 3 (two of 7 and one of 1), and 0
        // entries give no pages.
        if (totalEntries % 7 == 0)
        {
            // It divides cleanly.
            totalPages = totalEntries / 7;
        }
        else
        {
            // Need 1 more to handle remainder.
            totalPages = (totalEntries / 7) + 1;
        }

        // Create a page to put nothing in at the top
        GameObject filler1 = GameObject.Instantiate(PageEven, pageParent);
        // The leading filler always uses PageEven and gets an empty list, so it shows no entries.
        DeathPage filler1Page = filler1.GetComponent<DeathPage>();
        filler1Page.SetEntries(new List<GameHistory.Entry>());

        // Make pages, describing where to get the data from.
        for (int i = 0; i < totalPages; i++)
        {
            int entryCount = 7;

            // The last page takes the remainder: with 15 entries and 3 pages, i = 2 gives 15 - 14
            // = 1 entry; when the count divides evenly, this is a full 7.
            if (i == totalPages - 1)
            {
                entryCount = totalEntries - (entryCount * i);
            }

            // Page i covers entries i*7 through i*7 + entryCount - 1.
            List<GameHistory.Entry> ents = history.entries.GetRange(i * 7, entryCount);

            DeathPage dp = null;

            // Index 0 and the other even indices use PageOdd, while odd indices use PageEven;
            // after the leading PageEven filler, this keeps the two prefabs alternating.
            if (i % 2 == 0)
            {
                // Even.
                GameObject pageo = GameObject.Instantiate(PageOdd, pageParent);
                dp = pageo.GetComponent<DeathPage>();
            }
            else
            {
                // Odd.
                GameObject pagee = GameObject.Instantiate(PageEven, pageParent);
                dp = pagee.GetComponent<DeathPage>();
            }

            dp.SetEntries(ents);
        }

        // Create a page to put nothing in at the bottom
        GameObject filler2;
        // The trailing filler continues the alternation: after an odd number of pages the last
        // page was PageOdd, so PageEven follows, and vice versa; with no pages it is PageOdd,
        // after the PageEven filler.
        if (totalPages % 2 == 1)
        {
            filler2 = GameObject.Instantiate(PageEven, pageParent);
        }
        else
        {
            filler2 = GameObject.Instantiate(PageOdd, pageParent);
        }
        DeathPage filler2Page = filler2.GetComponent<DeathPage>();
        filler2Page.SetEntries(new List<GameHistory.Entry>());

        // Set sound sprite
        if (!game.sounds.muted)
        {
            soundSprite.sprite = soundEnabled;
        }
        else
        {
            soundSprite.sprite = soundMuted;
        }

        // A normalized position of 1 is the right end of the scroll range.
        scroller.horizontalNormalizedPosition = 1f;
        game.sounds.PlayEnvironment(GARROTIX.GameEnvironment.MainMenu);

        // Reflect achievement notification.
        OnRefreshNotifications();
    }

    /// <summary>
    /// Time is reset first, and only then is the season-start event raised here, so its handlers
    /// run against the new game's time; the null check covers the case of no subscribers.
    /// </summary>
    public void OnNewGame()
    {
        game.sounds.PlayButtonTap();
        game.sounds.PlayEnvironment(GARROTIX.GameEnvironment.None);
        game.time.OnNewGame();

        if (game.time.onGameEvent != null)
        {
            game.time.onGameEvent(GameTime.Event.OnSeasonWillStart);
        }

        StartCoroutine(StartNewGame());
    }

    /// <summary>
    /// Fades the alpha from 1 toward 0 over 0.66 seconds, one step per frame, then destroys the
    /// menu, and only after that is time unpaused.
    /// </summary>
    private IEnumerator StartNewGame()
    {
        float duration = 0.66f;
        float accum = 0f;

        while (accum < duration)
        {
            group.alpha = Mathf.Lerp(1f, 0f, accum / duration);
            accum += Time.deltaTime;
            yield return null;
        }

        GameObject.Destroy(gameObject);
        game.time.SetPaused(false);
    }

    public void OnAchievementsPressed()
    {
        game.sounds.PlayButtonTap();
        // Passes OnRefreshNotifications to the view so the badge can be refreshed from there.
        AchievementView.Spawn(game.rt, OnRefreshNotifications);
    }

    void OnRefreshNotifications()
    {
        notifications.SetActive(GARROTIX.AchievementNotificationCounter.HasUnseenAchievements(game));
    }

    /// <summary>
    /// Mute is toggled before the tap sound, so the tap follows the new setting, and the icon is
    /// updated to match.
    /// </summary>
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

    public void OnCreditsPressed()
    {
        game.sounds.PlayButtonTap();
        CreditsView.Spawn(game);
    }

    public void OnSocialPressed()
    {
        game.sounds.PlayButtonTap();
        SocialPopup.Spawn(game.rt);
    }

    void OnDestroy()
    {
        SOLDANO.BackStack.Unregister(this);
    }

    /// <summary>
    /// The back key on the menu asks the player to confirm the exit instead of closing straight
    /// away.
    /// </summary>
    public void AndroidBackKey()
    {
        ExitConfirmationPopup.Spawn(game.rt);
    }
}
