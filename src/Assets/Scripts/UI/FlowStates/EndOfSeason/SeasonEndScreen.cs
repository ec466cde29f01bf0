/*
 * Runs the end-of-season sequence as a chain of pages shown one at a time: an optional parish
 * growth page when an upgrade deck is given, then season stats, then next season. The static
 * routines spawn the screen under the game's root and yield until it destroys itself. Each
 * OnContinue slides the next cached page in through the parallax animator. After the last page the
 * whole screen fades out and is destroyed.
 */
using Coffee.UIExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEndScreen : MonoBehaviour
{
    public GameObject SeasonStatsPrefab;
    public GameObject ParishGrowthPrefab;
    public GameObject NextSeasonPrefab;

    [Space(20)]
    
    public CanvasGroup self;
    public RectTransform cacheRoot;

    [Space(20)]

    public Animator parallax;
    public Transform parallaxExitParent;
    public Transform parallaxEnterParent;

    /// <summary>
    /// Pages that are built but not yet shown, in display order; they are taken from the front.
    /// </summary>
    private List<GameObject> nextScreens;
    private GameObject exitingObject;    
    private GameObject enteringObject;

    const float fadeInTime = 1.25f;
    const float fadeOutTime = 1.25f;
    private Game game;
    private GameDeckDefinition upgrade;
    private bool doInitialAnim = true;

    public static System.Collections.IEnumerator DoRoutine(Game game, bool doInitialAnim = true)
    {          
        SeasonEndScreen ses = Spawn(game);        
        ses.Initialize(game, doInitialAnim);
        // A destroyed Unity object compares equal to null, so this loop ends once OnContinue
        // destroys the screen.
        while (ses != null)
        {
            yield return null;
        }        
    }

    public static System.Collections.IEnumerator DoRoutineWithUpgrade(Game game, GameDeckDefinition upgrade)
    {
        SeasonEndScreen ses = Spawn(game);
        // This is set before Initialize because Populate reads it to decide whether to add the
        // growth page.
        ses.upgrade = upgrade;        
        ses.Initialize(game, true);
        while (ses != null)
        {
            yield return null;
        }
    }

    private static SeasonEndScreen Spawn(Game game)
    {
        var prefab = game.uiPrefabs.EndSeasonPrefab;       
        var go = GameObject.Instantiate(prefab, game.rt);       
        return go.GetComponent<SeasonEndScreen>();
    }

    public void Initialize(Game game, bool doInitialAnim)
    {        
        this.doInitialAnim = doInitialAnim;
        this.game = game;

        self.alpha = 1.0f;
        
        Populate();
    }

    private void Populate()
    {        
        /*** Spawn */
        nextScreens = new List<GameObject>();   
        if (upgrade != null)
        {
            var pgGO = GameObject.Instantiate(ParishGrowthPrefab, cacheRoot);
            var pg = pgGO.GetComponent<ParishGrowthScreen>();
            pg.Populate(this, game.missions.GetPreviousMacroDeck(), upgrade, doInitialAnim);
            pgGO.SetActive(false);
            nextScreens.Add(pgGO);
        }

        var statsGO = GameObject.Instantiate(SeasonStatsPrefab, cacheRoot);
        var ss = statsGO.GetComponent<StatsScreen>();
        // The stats page plays its intro only when it comes first, that is, when there is no
        // growth page before it.
        ss.Populate(this, game, doInitialAnim && upgrade == null);
        statsGO.SetActive(false);
        nextScreens.Add(statsGO);

        var nextSeasonGO = GameObject.Instantiate(NextSeasonPrefab, cacheRoot);
        var ns = nextSeasonGO.GetComponent<NextSeasonScreen>();
        ns.Populate(this, game);
        nextSeasonGO.SetActive(false);
        nextScreens.Add(nextSeasonGO);

        /*** Transition IN */
        exitingObject = nextScreens[0];
        nextScreens.RemoveAt(0);

        // The first page goes straight into the exit slot, which always holds the page currently
        // on show.
        exitingObject.transform.SetParent(parallaxExitParent, false);
        exitingObject.SetActive(true);

        var page = exitingObject.GetComponent<ISeasonSubPage>();

        // Once the first page is in, season-transition interrupts are flushed on the game's
        // coroutine runner and the page is told it has entered; without the intro animation this
        // happens at once.
        Action callback = () => {
            game.StartCoroutine(game.loop.interrupts.Flush(GARROTIX.LoopInterrupts.Point.SeasonTransition, null));
            page.OnPageEntered();
        };

        if (doInitialAnim)
        {
            page.DoFadeIn(callback);
        }
        else
        {
            callback();
        }
    }

    public void OnContinue()
    {
        // With no pages left, alpha fades from 1 to 0 over 1.25 s, after any running tween on this
        // object is cancelled, and then the screen is destroyed.
        if(nextScreens.Count == 0)
        {
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 1.0f, 0.0f, fadeOutTime)
                .setEaseInCirc()
                .setOnUpdate((float value) =>
            {
                self.alpha = value;
            })
                .setOnComplete(() =>
                {
                    Destroy(gameObject);
                });
        }
        else
        {
            enteringObject = nextScreens[0];
            nextScreens.RemoveAt(0);

            enteringObject.SetActive(true);
            enteringObject.transform.SetParent(parallaxEnterParent, false);
            // OnAnimCompleted reacts to "EnterRight" to finish the swap.
            parallax.Play("EnterRight");
        }
    }    

    /*** Animator */
    public void OnAnimCompleted(string animName)
    {
        if(animName == "EnterRight")
        {
            parallax.Play("Idle");
            StartCoroutine(SwitchEndFrame());
        }
    }

    private System.Collections.IEnumerator SwitchEndFrame()
    {
        // After two frames the old page is destroyed and the entering page moves to the exit slot
        // at the origin, becoming the page that the next OnContinue replaces.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Destroy(exitingObject);
        enteringObject.transform.SetParent(parallaxExitParent, false);
        exitingObject = enteringObject;
        enteringObject = null;
        exitingObject.transform.localPosition = Vector3.zero;

        ISeasonSubPage subPage = exitingObject.GetComponent<ISeasonSubPage>();
        subPage.OnPageEntered();
    }
}
