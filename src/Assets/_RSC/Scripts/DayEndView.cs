using System.Collections;
using UnityEngine;
using GARROTIX;

// The evening screen: from here the priest looks at the ledger, the family, the parish, the tavern
// and the mission, then goes to sleep.
public class DayEndView : MonoBehaviour
{
	public CanvasGroup self;

	Game game;
	bool sleeping;

	const float fadeInTime = 0.66f;

	// fresh: the work day has just ended (false: resumed from a save made on this screen).
	public static IEnumerator DoRoutine (Game game, bool fresh)
	{
		GameObject prefab = game.uiPrefabs.DayEndPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		DayEndView view = obj.GetComponent<DayEndView> ();
		view.transform.SetSiblingIndex (game.topPanel.transform.GetSiblingIndex ());
		view.Initialize (game, fresh);

		while (view != null) {
			yield return null;
		}
	}

	void Initialize (Game game, bool fresh)
	{
		this.game = game;

		if (fresh) {
			game.time.OnDayEndedShown ();

			self.alpha = 0f;
			LeanTween.value (gameObject, 0f, 1f, fadeInTime)
				.setEaseOutCirc ()
				.setOnUpdate ((float value) => {
					self.alpha = value;
				});
		} else {
			game.sounds.PlayEnvironment (GameEnvironment.EndOfDay);
			self.alpha = 1f;
		}
	}

	public void OnLedgerClicked ()
	{
		game.sounds.PlayButtonTap ();
		game.time.OnEnterFinances ();
		Ledger.Spawn (game, game.rt);
	}

	public void OnFamilyClicked ()
	{
		game.sounds.PlayButtonTap ();
		FamilyView.Spawn (game);
	}

	public void OnParishClicked ()
	{
		game.sounds.PlayButtonTap ();
		ParishView.Spawn (game);
	}

	public void OnTavernClicked ()
	{
		game.sounds.PlayButtonTap ();
		game.time.OnEnterTavern ();
		TavernView.Spawn (game);
	}

	public void OnMissionClicked ()
	{
		game.sounds.PlayButtonTap ();
		MissionView.Spawn (game);
	}

	public void OnSleep ()
	{
		if (sleeping) {
			return;
		}
		sleeping = true;

		game.sounds.PlayGoToSleep ();
		game.tutorials.Complete (Tutorials.Step.FirstEndOfDay);

		NightPassingTransition.Spawn (game, () => {
			Destroy (gameObject);
		});
	}
}
