/*
 * Shows the situation history as a newest-first list and lets the player pick one situation and
 * submit a text comment about it as a web form. Awake builds the rows from the watcher's entries,
 * OnSinReport switches from the list to the form, and OnSubmit posts the form and switches back.
 * While the device has no connection, Update hides both the list and the form behind a mask. The
 * view registers with BackStack in Awake and unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.Networking;
using SOLDANO;
using UnityEngine.UI;
using GARROTIX;
using System.Collections;
using System.Collections.Generic;

public class SituationWatcherView : MonoBehaviour, BackKeyReceiver {
	public GameObject tableParent;
	public RectTransform tableContentParent;

	public SituationWatcherDetailView details;
	public SituationWatcherBucketView bucketView; 

	public GameObject formParent;
	public Text formSin;
	public GameObject formLeftParent;
	public GameObject formRightParent;
	public InputField formInput;

	public GameObject noInternetMask;

	public Button buttonBack;
	public Button buttonSubmit;

	public GameObject PrefabSituation;
	public GameObject PrefabDayEnd;
	public GameObject PrefabSeasonEnd;

	List<SituationWatcher.Entry> situations;
	ISituation selectedSituation;

	public static SituationWatcherView Spawn() {
		Game game = Game.Get();
		var prefab = game.uiPrefabs.SituationWatcherPrefab;
		GameObject live = Instantiate(prefab, game.rt);
		return live.GetComponent<SituationWatcherView>();
	}

	void Awake() {
		BackStack.Register(this);

		details.Initialize(bucketView);

		tableParent.SetActive(true);

		buttonSubmit.gameObject.SetActive(false);

		noInternetMask.SetActive(false);

		var game = Game.Get();

		// The watcher's list itself is kept, so the indices captured for rows point straight into
		// it.
		situations = game.situationWatcher.entries;

		// Walking from the end puts the newest entry first.
		for (int i = situations.Count - 1; i >= 0; i--) {
			SituationWatcher.Entry entry = situations[i];
			if (entry.type == SituationWatcher.EntryType.Situation) {
				GameObject instance = Instantiate(PrefabSituation, tableContentParent);
				SituationWatcherEntryView item = instance.GetComponent<SituationWatcherEntryView>();
				// The index is copied to a local so that each row's delegate keeps its own index
				// rather than the loop variable's final value.
				int sinIndex = i;
				item.Populate(situations[i].situation, delegate {
					OnSinReport(sinIndex);
				});

			} else if (situations[i].type == SituationWatcher.EntryType.DayEnd) {
				Instantiate(PrefabDayEnd, tableContentParent);
			} else if (situations[i].type == SituationWatcher.EntryType.SeasonEnd) {
				Instantiate(PrefabSeasonEnd, tableContentParent);
			}
		}

		// Update is called once here so that the first frame already shows the right panel for the
		// current connection state.
		Update();
	}

	void Update() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			noInternetMask.SetActive(true);
			tableParent.SetActive(false);
			formParent.SetActive(false);
		} else {
			noInternetMask.SetActive(false);
			// Exactly one of the list and the form is shown: the form while a situation is
			// selected, and the list otherwise.
			tableParent.SetActive(selectedSituation == null);
			formParent.SetActive(selectedSituation != null);
			if (selectedSituation != null) {
				buttonSubmit.gameObject.SetActive(true);
			} else {
				buttonSubmit.gameObject.SetActive(false);
			}
		}
		
	}

	void OnSinReport(int sinIdx) {
		selectedSituation = situations[sinIdx].situation;

		details.Populate(selectedSituation, situations[sinIdx].snapshot);

		tableParent.SetActive(false);
		formParent.SetActive(true);
		buttonSubmit.gameObject.SetActive(true);
	}

	public void OnBackButton() {
		// Without a connection only the mask is visible, so Back closes the view at once.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			GameObject.Destroy(gameObject);
			return;
		}

		if (selectedSituation != null) {
			selectedSituation = null;
			buttonSubmit.gameObject.SetActive(false);
			formParent.SetActive(false);
			tableParent.SetActive(true);

		} else {
			GameObject.Destroy(gameObject);
		}
	}

	public void OnSubmit() {
		if (selectedSituation == null) {
			Debug.LogWarning("Fucked!");
			OnBackButton();
			return;
		}

		// The situation's id record supplies the type, deck and id, and the payload is sent only
		// when it is non-empty.
		var id = selectedSituation.AsSituationID();
		WWWForm form = new WWWForm();
		form.AddField("type", id.type.ToString());
		form.AddField("deck", id.deckID);
		form.AddField("id", id.id);
		if (!string.IsNullOrEmpty(id.payload)) {
			form.AddField("payload", id.payload);
		}
		form.AddField("comment", formInput.text);

		// The coroutine runs on the Game object, so the request keeps going after this view is
		// destroyed.
		Game.Get().StartCoroutine(DoReportSinRequest(form));
		
		selectedSituation = null;
		tableParent.SetActive(true);
		formParent.SetActive(false);
		buttonSubmit.gameObject.SetActive(false);
	}

	IEnumerator DoReportSinRequest(WWWForm form) {
		using (UnityWebRequest req = UnityWebRequest.Post("https://studio.example/garrotix/reportSin.php", form)) {
			yield return req.SendWebRequest();
		}
	}

	void OnDestroy() {
		SOLDANO.BackStack.Unregister(this);
	}

	public void AndroidBackKey() {
	}
}
