/*
 * Help panel for one sin category, shown while game time is paused. Spawn instantiates it and
 * Populate fills the texts and thumbs. On first use RefreshCategories clones the top panel's
 * category view into the panel, then dims every thumb except the displayed category. Its static
 * Instance ends the first balance-tutorial wait in CallbackEngine, and OnContinue completes
 * TapOnCategory, which ends the second.
 */
using GARROTIX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SinCategoryHelp : MonoBehaviour, SOLDANO.BackKeyReceiver
{
    public static SinCategoryHelp Instance { get; protected set; }
    public Text title;
    public Text synonymLine;
    [Space(10)]
    public Text punishHint;
    public SinCategoryThumb punishThumb;
    [Space(10)]
    public Text forgiveHint;
    public SinCategoryThumb forgiveThumb;

    SinCategoryView cloneView;
    DeadlySinCategory displayed;

    private bool timeWasRunning = true;

    private void Awake()
    {
        Instance = this;
        SOLDANO.BackStack.Register(this);
    }

    /// <summary>
    /// Start runs after Spawn has populated the panel. Recording the pause state lets OnContinue
    /// unpause only time that this panel paused.
    /// </summary>
    private void Start()
    {
        GameTime time = Game.Get().time;
        if (time.isPaused)
        {
            timeWasRunning = false;
        }
        else
        {
            time.SetPaused(true);
        }
    }

    public static SinCategoryHelp Spawn(DeadlySinCategory category)
    {
        GameObject prefab = Game.Get().uiPrefabs.SinCategoryHelpPrefab;
        GameObject go = Instantiate(prefab, Game.Get().rt);
        SinCategoryHelp help = go.GetComponent<SinCategoryHelp>();
        help.Populate(category);
        return help;
    }

    public void Populate(DeadlySinCategory category)
    {
        if (displayed != category)
        {
            displayed = category;
        }

        title.text = displayed.balanceName;
        synonymLine.text = displayed.hintSynonyms;
        forgiveHint.text = displayed.hintSin;
        punishHint.text = displayed.hintVirtue;

        forgiveThumb.TutorialSet(displayed, null);
        punishThumb.TutorialSet(displayed, null);

        RefreshCategories();
    }

    private void RefreshCategories()
    {
        if (cloneView == null)
        {
            Game game = Game.Get();
            SinCategoryView original = game.topPanel.sinCategories;
            GameObject go = original.gameObject;

            // Instantiated beside the original, then reparented keeping its world position, so the
            // clone sits over the top panel's view.
            GameObject clone = Instantiate(go, go.transform.parent);
            clone.transform.SetParent(transform, true);

            cloneView = clone.GetComponentInParent<SinCategoryView>();

            for (int i = 0; i < cloneView.thumbs.Count; i++)
            {
                SinCategoryThumb clonedThumb = cloneView.thumbs[i];
                // The clone's thumbs are in the same order as the original's, so index i pairs
                // each clone with its source category. Chains are hidden and a CanvasGroup is
                // added for dimming.
                clonedThumb.Initialize(game, game.topPanel.sinCategories.thumbs[i].category);
                clonedThumb.TutorialSet(null, this);
                clonedThumb.gameObject.AddComponent<CanvasGroup>();
                clonedThumb.transform.Find("Chains").gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < cloneView.thumbs.Count; i++)
        {
            CanvasGroup group = cloneView.thumbs[i].GetComponent<CanvasGroup>();
            DeadlySinCategory category = cloneView.thumbs[i].category;
            // Example: with seven thumbs, six are drawn at 0.25 alpha and the displayed one at
            // 1.0. This runs on every Populate and reuses the clone.
            group.alpha = displayed != category ? 0.25f : 1.0f;
        }
    }

    public void OnContinue()
    {
        Destroy(gameObject);
        if (timeWasRunning)
        {
            Game.Get().time.SetPaused(false);
        }
        Tutorials tuts = Game.Get().tutorials;
        if (!tuts.IsPlayed(Tutorials.Step.TapOnCategory))
        {
            tuts.Complete(Tutorials.Step.TapOnCategory);
        }
    }

    void OnDestroy()
    {
        Instance = null;
        SOLDANO.BackStack.Unregister(this);
    }

    public void AndroidBackKey()
    {
        OnContinue();
    }
}
