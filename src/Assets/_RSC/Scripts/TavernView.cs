/*
 * Runs the tavern screen, which lists whisper messages in random order, shows the chloroform
 * count, and lets a whisper be preempted. Spawn places the view before the top panel and calls
 * Initialize. Initialize stores the game and purse, runs Repopulate and starts the tavern
 * ambience. Repopulate fetches the whispers and rebuilds the list through Populate.
 * OnDeedPreempted preempts the chosen whisper by its index in the fetched list, rebuilds the list
 * and saves. Leaving switches the ambience to EndOfDay.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class TavernView : MonoBehaviour, SOLDANO.BackKeyReceiver
{
	public Game game { get; protected set; }
	public Purse purse { get; protected set; }
	public GameObject WhisperPrefab;
	public GameObject noWhispersContent;
	public RectTransform whisperContainer;
	public GameObject preemptionParent;

	#region Static
	public static TavernView Spawn (Game game)
	{
		GameObject prefab = game.uiPrefabs.TavernViewPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		TavernView tv = obj.GetComponent<TavernView> ();
        tv.transform.SetSiblingIndex(game.topPanel.transform.GetSiblingIndex());
		tv.Initialize (game);
		return tv;
	}
	#endregion

	void Awake ()
	{
		SOLDANO.BackStack.Register (this);
	}

	public void Initialize (Game game)
	{
		this.game = game;
		purse = game.purse;

		Repopulate ();

		game.sounds.PlayEnvironment (GameEnvironment.Tavern);
	}

	void Repopulate ()
	{
		var whispers = IWhisper.FetchWhispers (game);
		Populate (whispers);

		// The chloroform counter appears only after the Chloroform tutorial step has been played,
		// and it shows the purse's current stock.
		if (game.tutorials.IsPlayed (Tutorials.Step.Chloroform)) {
			preemptionParent.SetActive (true);
			preemptionParent.transform.Find ("Number").GetComponent<Text> ().text = string.Empty + purse.chloroform;
		} else {
			preemptionParent.SetActive (false);
		}
	}

	void Populate (System.Collections.Generic.List<IWhisper> whispers)
	{
		// Existing whisper views are removed before the rebuild. Destroy is deferred, so iterating
		// the container while removing is fine.
		foreach (RectTransform tf in whisperContainer) {
			Destroy (tf.gameObject);
		}

		int whispersNonEmtpy = 0;
		for (int i = 0; i < whispers.Count; i++) {
			string line = whispers [i].GetMessage ();
			if (!string.IsNullOrEmpty (line)) {
				whispersNonEmtpy++;
			}
		}

		// If no whispers, show "illustration", otherwise show scroller with whispers
		if (whispersNonEmtpy == 0) {
			whisperContainer.gameObject.SetActive (false);
			noWhispersContent.SetActive (true);
			if (game.IsAtSeasonEnd (false)) {
				noWhispersContent.transform.Find ("EndSeason").gameObject.SetActive (true);
				noWhispersContent.transform.Find ("Empty").gameObject.SetActive (false);
			} else {
				noWhispersContent.transform.Find ("EndSeason").gameObject.SetActive (false);
				noWhispersContent.transform.Find ("Empty").gameObject.SetActive (true);
			}
		} else {
			// Make a sortable list out of IWhisper list
			var sorted = new System.Collections.Generic.List<IWhisper> (whispers.ToArray ());
			// Randomize it
			System.Random rnd = new System.Random ();
			int n = sorted.Count;
			// This is a Fisher–Yates shuffle of a copy. Next(0, n) already returns 0..n-1, so the
			// % n leaves it unchanged. Each pass swaps a random earlier slot into position n-1 and
			// then shrinks n.
			while (n > 1) {
				int k = (rnd.Next (0, n) % n);
				n--;
				IWhisper val = sorted [k];
				sorted [k] = sorted [n];
				sorted [n] = val;
			}

			var whisperViews = new System.Collections.Generic.List<TavernWhisperView> ();
			for (int i = 0; i < sorted.Count; i++) {
				string line = sorted [i].GetMessage ();
				if (string.IsNullOrEmpty (line)) {
					continue;
				}
				GameObject instance = Instantiate (WhisperPrefab, whisperContainer);
				TavernWhisperView whisperView = instance.GetComponent<TavernWhisperView> ();
				whisperView.Initialize (this);
				// Each view keeps the whisper's index in the unshuffled list, because Preempt
				// takes that original position. If the same whisper object appears twice, both
				// views get the first index.
				int idx = whispers.IndexOf (sorted [i]);
				whisperView.Populate (line, idx);
				whisperViews.Add (whisperView);
			}

			// Rebuild canvases so we can resize the content immediately
			Canvas.ForceUpdateCanvases ();
			whisperViews.ForEach ((TavernWhisperView x) => {
				x.AutoSize ();
			});

			// The first visit with whispers completes the FirstEnterTavern step and queues the
			// chloroform salesman story.
			if (!game.tutorials.IsPlayed (Tutorials.Step.FirstEnterTavern)) {
				HandlePotionTutorial ();
			}
		}
	}

	public void OnDeedPreempted (int index)
	{
		IWhisper.Preempt (game, index);
		// The list is rebuilt right after preempting, so the view reflects the changed whispers
		// and chloroform count before the game is saved.
		Repopulate ();
		SaveManager.Save (game);
	}

	public void OnExitTavern ()
	{
		Game.Get().sounds.PlayButtonTap();
		Destroy (gameObject);

		game.sounds.PlayEnvironment (GameEnvironment.EndOfDay);
	}

	void HandlePotionTutorial ()
	{
		game.tutorials.Complete (Tutorials.Step.FirstEnterTavern);

		var chloroform = new SituationID {
			type = ISituation.Type.Story,
			deckID = "Chloroform",
			id = "Salesman",
			payload = "Initial",
			baseWeight = 100
		};
		// The story situation is added with a weight of 100, the same value as its baseWeight.
		game.situations.AddSituation (chloroform, 100);
	}

	void OnDestroy ()
	{
		SOLDANO.BackStack.Unregister (this);
	}

	public void AndroidBackKey ()
	{
		OnExitTavern ();
	}
}
