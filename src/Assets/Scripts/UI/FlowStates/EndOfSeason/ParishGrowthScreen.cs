/*
 * Shows the parish upgrade page of the season end sequence, going from the previous deck's header
 * to the newly unlocked one with its unlock message. Populate stores the parent and sprites and
 * can hide the page for a later DoFadeIn. OnPageEntered refreshes skins and runs a coroutine that
 * hides the old header with a transition effect, waits for it to finish and then plays the Show
 * animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class ParishGrowthScreen : MonoBehaviour, ISeasonSubPage
{
    public CanvasGroup self;

    public Animator animator;

    public Image oldParish;

    public Image newParish;

    public Text upgradeText;

    public UITransitionEffect oldParishEffect;

    private SeasonEndScreen parent;
    private GameDeckDefinition unlockedDeck;

    public void Populate(SeasonEndScreen parent, GameDeckDefinition previous, GameDeckDefinition next, bool willDoAnim)
    {
        this.parent = parent;
        this.unlockedDeck = next;

        this.oldParish.sprite = previous.header;
        this.newParish.sprite = next.header;

        this.upgradeText.text = next.unlockMessage;

        if (willDoAnim)
            this.self.alpha = 0; // Hide it if will do animation later.
    }

    public void DoFadeIn(Action callback)
    {
        LeanTween.value(gameObject, 0.0f, 1.0f, 1.25f)
            .setEaseOutCirc()
            .setOnUpdate((float value) => { self.alpha = value; })
            .setOnComplete(callback);
    }

    public void OnPageEntered()
    {
        Game.Get().skins.ForceRefresh();
        StartCoroutine(PlayAnimations());
    }

    IEnumerator PlayAnimations()
    {
        yield return new WaitForSeconds(0.25f);
        this.oldParishEffect.Hide();

        // Polls once per frame until the transition factor reaches zero.
        while (oldParishEffect.effectFactor > 0.0f)
            yield return null;

        yield return new WaitForSeconds(0.5f);
        animator.Play("Show", 0, 0);
    }

    public void OnNext()
    {
        this.parent.OnContinue();
    }
}
