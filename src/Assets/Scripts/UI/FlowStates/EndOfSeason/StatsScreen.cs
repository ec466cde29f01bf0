/*
 * Displays the season end statistics page. Populate writes a season title and the season's
 * confession, forgiveness, punishment, story and special event counts into the text fields. It can
 * also leave the page transparent, so that DoFadeIn later raises its alpha from 0 to 1 over 1.25
 * seconds with an ease-out curve. OnPageEntered plays the modal sound and the Show animation, and
 * OnNext returns control to the parent screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatsScreen : MonoBehaviour, ISeasonSubPage
{
    public CanvasGroup self;

    public Animator animator;

    public Text title;
    public Text totalNumber;
    public Text forgivenNumber;
    public Text punishedNumber;
    public Text storiesNumber;
    public Text eventsNumber;

    private SeasonEndScreen parent;

    public void Populate(SeasonEndScreen parent, Game game, bool willDoAnim)
    {
        this.parent = parent;

        title.text = "- 季末 " + (game.time.GetCurrentSeason() + 1) + " -";

        totalNumber.text = game.seasonStats.peopleConfessed + string.Empty;
        forgivenNumber.text = game.seasonStats.peopleForgiven + string.Empty;
        punishedNumber.text = game.seasonStats.peoplePunished + string.Empty;
        storiesNumber.text = game.seasonStats.storiesPlayed + string.Empty;
        eventsNumber.text = game.seasonStats.specialEventsPlayed + string.Empty;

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
        Game.Get().sounds.PlayModal(true);
        this.animator.Play("Show", 0, 0);
    }

    public void OnNext()
    {
        this.parent.OnContinue();
    }
}
