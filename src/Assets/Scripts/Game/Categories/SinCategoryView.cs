/*
 * Builds and drives the strip of sin category thumbnails. Initialize stores the game, then
 * Populate spawns a thumb in each slot and subscribes to bonus changes so the thumbs reload their
 * values. SwapThumbView flips every thumb between its two display modes in a staggered sweep.
 * WaitDisplayAll lets callers hold until no thumb is mid-transition, and OnDestroy removes the
 * bonus subscription.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GARROTIX;

public class SinCategoryView : MonoBehaviour {

    public GameObject CategoryThumbPrefab;

    public RectTransform self;
    public RectTransform thumbsParent;

    /// <summary>
    /// True while the thumbs show the letter display. Each SwapThumbView call flips it before any
    /// thumb is touched.
    /// </summary>
    public bool letterView { get; protected set; }

    Game game;
    DeadlySins sins;

    public List<SinCategoryThumb> thumbs = new List<SinCategoryThumb>();


    public void Initialize(Game game) {
        this.game = game;
        this.sins = game.sins;

        Populate();
    }

    public void Populate() {
        thumbs.Clear();

        // Each child of thumbsParent acts as a slot and gets one prefab instance parented under
        // it, so the number of thumbs equals the number of children.
        for (int i = 0; i < thumbsParent.childCount; ++i) {
            GameObject go = GameObject.Instantiate(CategoryThumbPrefab, thumbsParent.GetChild(i));
            SinCategoryThumb thumb = go.GetComponent<SinCategoryThumb>();

            thumbs.Add(thumb);
        }

        game.bonuses.onBonusesChanged += OnBonusesChanged;
        // Calling the handler once with Change.All makes the new thumbs load their values without
        // waiting for a real bonus change.
        OnBonusesChanged(BonusManager.Change.All);
    }

    /// <summary>
    /// Waits for the end of the frame, then until every thumb has finished changing, and only then
    /// runs the animated swap.
    /// </summary>
    public IEnumerator SwapThumbViewWithWait() {
        yield return new WaitForEndOfFrame();
        yield return WaitDisplayAll();
        yield return SwapThumbView();
    }

    public IEnumerator SwapThumbView(bool instant = false) {
        letterView = !letterView;

        // Switching to letter view sweeps from the last thumb to the first, and switching back
        // sweeps from first to last. Each step waits 0.1 s unless instant is set.
        if (letterView) {
            for (int i = thumbs.Count - 1; i >= 0; i--) {
                thumbs[i].SetDisplayType(letterView, instant);
                if (!instant) yield return new WaitForSeconds(0.1f);
            }
        } else {
            for (int i = 0; i < thumbs.Count; i++) {
                thumbs[i].SetDisplayType(letterView, instant);
                if (!instant) yield return new WaitForSeconds(0.1f);
            }
        }

        Tutorials tuts = game.tutorials;

        // ChangeCategoryView is completed only after TapOnCategory has been played, and only if it
        // is not already played.
        if (!tuts.IsPlayed(Tutorials.Step.TapOnCategory)) yield break;
        if (!tuts.IsPlayed(Tutorials.Step.ChangeCategoryView))
            tuts.Complete(Tutorials.Step.ChangeCategoryView);
    }

    public SinCategoryThumb GetThumb(DeadlySinCategory category) {
        for (int i = 0; i < thumbs.Count; ++i) {
            if (thumbs[i].category == category) {
                return thumbs[i];
            }
        }

        return null;
    }

    public IEnumerator WaitDisplayAll() {
        for (; ; ) {
            bool anyChanging = false;

            for (int i = 0; i < thumbs.Count; ++i) {
                // A non-null changing marks a thumb still in transition. The outer loop yields a
                // frame and checks again until no thumb has one.
                if (thumbs[i].changing != null) {
                    anyChanging = true;
                    break;
                }
            }

            if (anyChanging) {
                yield return null;
            } else {
                break;
            }
        }
    }

    public void SetFreeze(bool freeze) {
        for (int i = 0; i < thumbs.Count; ++i) {
            thumbs[i].frozen = freeze;
        }
    }

    void OnBonusesChanged(BonusManager.Change changeType) {
        // Only a full change reloads the thumbs, and every other change type is ignored here.
        if (changeType != BonusManager.Change.All) return;

        for (int i = 0; i < thumbs.Count; ++i) {
            thumbs[i].OnValueReloaded();
        }
    }

    void OnDestroy() {
        if (game != null && game.bonuses != null) {
            game.bonuses.onBonusesChanged -= OnBonusesChanged;
        }
    }
}
