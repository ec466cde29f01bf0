/*
 * A modal message shown for day-end and village events. When it is meant to end the day, spawning
 * it marks the loop as interrupted and, unless the day has already ended, jumps time to the end of
 * work and pauses it. Start runs a routine that, in that case, first removes the current person,
 * then plays the modal sound and the Show animation. Continue plays Hide; when Hide ends the popup
 * is destroyed, and for day-ending popups the interruption is lifted and the day-end routine runs
 * unless the season is ending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;
using SOLDANO;

public class DayEndingPopup : IModalWindow
{
    public Animator animator;
    public Text content;

    public bool doEndDay { get; protected set; }

    private Game game;

    public static DayEndingPopup SpawnEvent(RectTransform parent, string eventDesc, bool doEndDay = true)
    {
        GameObject prefab = Game.Get().uiPrefabs.DayEndPopupPrefab;
        var newObj = Instantiate(prefab);
        newObj.transform.SetParent(parent, false);
        DayEndingPopup popup = newObj.GetComponent<DayEndingPopup>();
        popup.Initialize(eventDesc, doEndDay);
        return popup;
    }

    /// <summary>
    /// Same as SpawnEvent, but the story and its resolution are joined with a blank line between
    /// them.
    /// </summary>
    public static DayEndingPopup SpawnVillageEvent(RectTransform parent, string story, string resolve, bool doEndDay = true)
    {
        GameObject prefab = Game.Get().uiPrefabs.DayEndPopupPrefab;
        var newObj = Instantiate(prefab);
        newObj.transform.SetParent(parent, false);
        DayEndingPopup popup = newObj.GetComponent<DayEndingPopup>();
        popup.Initialize(story + "\n\n" + resolve, doEndDay);
        return popup;
    }

    protected override void Awake()
    {
        base.Awake();

        this.game = Game.Get();

        var group = GetComponent<CanvasGroup>();
        // Starts invisible until Show reveals it; Awake runs inside Instantiate, so game is
        // already set when Initialize uses it.
        group.alpha = 0f;
    }

	void Initialize(string message, bool doEndDay)
	{
		content.text = message;
        this.doEndDay = doEndDay;

        if (doEndDay)
        {
            game.loop.SetInterrupted(true);

            // Skips the time jump when day-ended was the last event fired, so time is not moved a
            // second time.
            if (game.time.lastTriggeredEvent != GameTime.Event.OnDayEnded)
            {
                game.time.JumpToEndOfWork();
                game.time.SetPaused(true);
            }
        }
	}

	void Start()
	{
		StartCoroutine(Routine());
	}

	IEnumerator Routine()
	{
        if (doEndDay)
        {
            // Hide the person.
            yield return game.confessionary.RemovePersonAsync();
            yield return new WaitForSeconds(0.5f);
        }

        Game.Get().sounds.PlayModal(true);
        animator.enabled = true;
		animator.Play("Show", -1, 0f);
	}

    public void PlayUnwrap()
    {
        Game.Get().sounds.PlayModal(true);
    }

	public void OnContinue()
	{
        Game.Get().sounds.PlayButtonTap();
        Game.Get().sounds.PlayModal(false);
		animator.Play("Hide", -1, 0f);
	}

	public void OnAnimEnded(string animName)
	{
		if (animName == "Hide")
		{
            Destroy(gameObject);

            if (doEndDay)
            {
                game.loop.SetInterrupted(false);

                // The end-day routine runs on the game object because this popup is destroyed at
                // the end of the frame, which would stop any coroutine it owned.
                if (!game.IsAtSeasonEnd(false))
                {
                    game.StartCoroutine(EndDayRoutine.Run(game));
                }
            }
        }
	}

}
