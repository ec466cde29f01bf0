/*
 * Shows the time of day as a dial whose fill and hand follow the elapsed share of the confession
 * period. Initialize stores the Game and subscribes to its time events, and OnDestroy removes that
 * subscription. Each frame, Update passes the current hour and minute to SetFromTime.
 * OnClockPressed opens the pause screen only once the ChangeCategoryView tutorial step has been
 * played.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clock : MonoBehaviour
{
	public Image canvas;
	public Image fill;
	public Image markings;
	public Image hand;

	Game game;

	const float hoursToDegrees = 30f;

	public void Initialize (Game game)
	{
		this.game = game;
		game.time.onGameEvent += OnGameEvent;
	}

	void Update ()
	{
		if (game == null || game.time == null) return;

		SetFromTime (game.time.hours, game.time.minutes);
	}

	void OnDestroy ()
	{
		game.time.onGameEvent -= OnGameEvent;
	}

	public void OnGameEvent (GameTime.Event timeEvent)
	{
	}

	public void SetFromTime (int hour, int minutes)
	{
		// Hours outside 0..23 are logged and ignored, leaving fill and hand as they were.
		if (hour < 0 || hour > 23) {
			Debug.LogWarning ("[Clock] Wrong hour: " + hour);
			return;
		}

		// Solve for percentage
		float target = GameTime.confessionHours * 60f; // Total number of minutes in the day
		// This counts minutes since the period starts. For example, with a start of 8 and a length
		// of 10 hours, 13:30 gives 330 of 600 minutes. That makes the fill 0.55 and the hand -198
		// degrees, since a negative z angle turns clockwise.
		float current = ((hour - GameTime.confessionStart) * 60f) + minutes; // Current number of mintues in the day
		float percentage = current / target;

		// Set fill to that percentage
		fill.fillAmount = percentage;

		// Solve for degrees
		float percentage360 = percentage * 360f;
		Quaternion rotation = Quaternion.Euler (new Vector3 (0f, 0f, -percentage360));
		hand.transform.localRotation = rotation;
	}

	public void OnClockPressed ()
	{
		Game game = Game.Get();
		if (!game.tutorials.IsPlayed(GARROTIX.Tutorials.Step.ChangeCategoryView)) {
			return;
		}
		game.sounds.PlayButtonTap(); 
		PauseScreen.Spawn (game, game.rt, null);
	}
}
