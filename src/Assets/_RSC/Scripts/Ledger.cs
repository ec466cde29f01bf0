/*
 * Shows the previous day's purse log as a ledger between a start row and an end row. Spawn
 * instantiates the prefab and places it before the top panel. It then sets game and calls Populate
 * with purse.GetLastDayLog(), so game is already set when Populate builds the end row. Populate
 * writes the first transaction into the start row. It merges the remaining transactions by
 * category and closes with the day number and current gold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class Ledger : MonoBehaviour, SOLDANO.BackKeyReceiver
{
	public RectTransform scrollParent;
	public RectTransform scrollContainer;
	public GameObject startAmount;
	public GameObject entryPrefab;
	public GameObject endAmount;

	Game game;

	#region Static
	public static Ledger Spawn (Game game, RectTransform parent)
	{
		GameObject prefab = game.uiPrefabs.LedgerPrefab;
		GameObject obj = Instantiate (prefab, parent);
		Ledger ledger = obj.GetComponent<Ledger> ();
        ledger.transform.SetSiblingIndex(game.topPanel.transform.GetSiblingIndex());
		ledger.game = game;
		ledger.Populate (game.purse.GetLastDayLog ());

		return ledger;
	}
	#endregion

	void Awake ()
	{
		SOLDANO.BackStack.Register (this);
	}

	void Populate (List<Transaction> transactions)
	{
		List<string> customEntries = new List<string> ();
		GameObject lastInstance = entryPrefab;
		for (int i = 0; i < transactions.Count; i++) {
			// The first transaction is taken as the opening balance and goes into startAmount.
			// hidePlusSign makes it show even when it is zero.
			if (i == 0) {
				SetInEntry (startAmount, transactions [i].description, transactions [i].delta, true);
			} else {
				Transaction t;
				if (transactions [i].category != null) {
					// Only the first occurrence of a category creates a row. That row already
					// includes every later transaction of the same category.
					if (customEntries.Contains (transactions [i].category)) {
						continue;
					}

					Transaction r = new Transaction ();
					r.description = transactions [i].category;

					// Calculate addition of each item in this category
					for (int j = i; j < transactions.Count; j++) {
						if (transactions [j].category == transactions [i].category) {
							r.delta = r.delta + transactions [j].delta;
						}
					}

					t = r;
					customEntries.Add (transactions [i].category);
				} else {
					t = transactions [i];
				}

				GameObject instance = null;
				// Index 1 is always the first row here, because customEntries is still empty
				// there. So the template row is filled first and later rows are cloned after the
				// last one.
				if (i == 1) {
					instance = entryPrefab;
				} else {
					instance = Instantiate (entryPrefab, scrollContainer);
					instance.transform.SetSiblingIndex (lastInstance.transform.GetSiblingIndex () + 1);
				}
				lastInstance = instance;
				SetInEntry (instance, t.description, t.delta);
			}
		}

		// The end row shows the current gold balance as a raw number, with no plus sign.
		SetInEntry (endAmount, "统计获得 " + game.time.day, game.purse.goldCoins, true);

		LayoutRebuilder.ForceRebuildLayoutImmediate (scrollParent);
		LayoutRebuilder.ForceRebuildLayoutImmediate (scrollContainer);
		if (scrollContainer.sizeDelta.y < Mathf.Abs (scrollParent.sizeDelta.y)) {
			Vector2 delta = scrollParent.sizeDelta;
			delta.y = scrollContainer.sizeDelta.y;
			scrollParent.sizeDelta = delta;
		}
	}

	public void OnContinue ()
	{
		Game.Get().sounds.PlayButtonTap();
		Destroy (gameObject);
	}

	void SetInEntry (GameObject entry, string label, int value, bool hidePlusSign = false)
	{
		// A zero delta in a normal row is skipped. Start and end rows always display.
		if (value == 0 && !hidePlusSign) {
			return;
		}
		// The entry is expected to have child objects at the paths "Name" and "Amount/Number".
		Text labelT = entry.transform.Find ("Name").GetComponent<Text> ();
		labelT.text = label;

		Text valueT = entry.transform.Find ("Amount/Number").GetComponent<Text> ();
		if (!hidePlusSign) {
			// Gains get a plus sign and losses keep their own minus, so 4 becomes "+4" and -3
			// stays "-3".
			valueT.text = value <= 0 ? string.Empty + value : "+" + value;
		} else {
			valueT.text = value + string.Empty;
		}
	}

	void OnDestroy ()
	{
		SOLDANO.BackStack.Unregister (this);
	}

	public void AndroidBackKey ()
	{
		OnContinue ();
	}
}
