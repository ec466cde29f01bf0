/*
 * Spawn instantiates the view and fills it from Game: every ending, the non-selector decks whose
 * unlock triggers a popup, and every story character. Opening an item's details marks it seen and
 * refreshes that item's marker. Closing saves the game, destroys the view and calls onClosed. The
 * view registers with BackStack on Awake and unregisters on destroy, so the back key works only
 * while it exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GARROTIX;
using SOLDANO;

// The achievements: endings, parish improvements and characters, each opened for its details.
public class AchievementView : MonoBehaviour, BackKeyReceiver
{
    public GameObject itemPrefab;
    public RectTransform container;

    [Space(10)]
    public GameObject details;
    public Image detailsIcon;
    public Text detailsTitle;
    public Text detailsDescription;
    public Text detailsReward;

    private Game game;
    private UnityAction onClosed;

    public static AchievementView Spawn(RectTransform parent, UnityAction onClosed)
    {
        GameObject prefab = Game.Get().uiPrefabs.AchievementViewPrefab;
        GameObject go = Instantiate(prefab, parent);
        AchievementView view = go.GetComponent<AchievementView>();
        // onClosed is set before Populate, directly after instantiation.
        view.onClosed = onClosed;
        view.Populate(Game.Get());
        return view;
    }

    void Awake()
    {
        BackStack.Register(this);
    }

    void Populate(Game game)
    {
        this.game = game;
        details.SetActive(false);
        // The item template lives inside the view and is hidden, so only its clones are listed.
        itemPrefab.SetActive(false);

        foreach (Ending ending in game.endings.endings.Values)
            Add(ending);

        foreach (GameDeckDefinition deck in game.decks.decks.Values)
        {
            if (!deck.isSelector && deck.unlockTriggersPopup)
                Add(deck);
        }

        foreach (StoryPerson person in game.storyCharManager.characters)
            Add(person);
    }

    void Add(IAchievable item)
    {
        GameObject go = Instantiate(itemPrefab, container);
        go.SetActive(true);
        go.GetComponent<AchievementItemView>().Populate(item, this);
    }

    public void OnShowDetails(IAchievable item, AchievementItemView itemView)
    {
        detailsIcon.sprite = item.GetIcon();
        detailsTitle.text = item.GetTitle();
        detailsDescription.text = item.GetDescription();

        string reward = item.GetReward();
        // A null or empty reward hides the reward line entirely.
        detailsReward.gameObject.SetActive(!string.IsNullOrEmpty(reward));
        detailsReward.text = reward;

        details.SetActive(true);

        // The item is marked seen before its view refreshes, so the refreshed notification
        // reflects the new state.
        item.SetSeen();
        itemView.RefreshNotification();
    }

    public void OnCloseDetails()
    {
        game.sounds.PlayButtonTap();
        details.SetActive(false);
    }

    public void OnClose()
    {
        game.sounds.PlayButtonTap();
        // The save comes after any details were opened, so it includes the seen marks.
        SaveManager.Save(game);
        // Destroy takes effect at the end of the frame, so onClosed still runs while this view
        // exists.
        Destroy(gameObject);

        if (onClosed != null)
            onClosed();
    }

    void OnDestroy()
    {
        BackStack.Unregister(this);
    }

    public void AndroidBackKey()
    {
        // The back key closes open details first, and only a second press closes the whole view.
        if (details.activeSelf)
            OnCloseDetails();
        else
            OnClose();
    }
}
