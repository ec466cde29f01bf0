/*
 * Builds a scrolling panel with one row per active family member and shows the family's upkeep
 * cost. Spawn instantiates the prefab under game.rt and calls Populate. Populate reuses the
 * template row for the first member and clones it for the rest, then shrinks the scroll area to
 * fit. The view registers with BackStack in Awake and unregisters in OnDestroy, so the back key
 * closes it like Destroy does.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class FamilyView : MonoBehaviour, SOLDANO.BackKeyReceiver
{
	public Text upkeepCostLabel;
	public RectTransform scrollParent;
	public RectTransform scrollContainer;

	public GameObject entryPrefab;

	[Space (10f)]
	public Color thumbStateNormal = new Color (0, 0.2941176f, 0.07450981f);
	public Color thumbStateTense = new Color (0.6862745f, 0.7294118f, 0f);
	public Color thumbStateCritical = new Color (0.7294118f, 0.0f, 0.1372549f);
	public Color thumbStateDead = new Color (0.1490196f, 0.1490196f, 0.1490196f);

	[Space (10f)]
	public Sprite maleSilhouette;
	public Sprite femaleSilhouette;

	public GameObject tutorialHint;

	Game game;

	#region Static
	public static FamilyView Spawn (Game game)
	{
		GameObject prefab = game.uiPrefabs.FamilyViewPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		FamilyView fv = obj.GetComponent<FamilyView> ();
        // Taking the top panel's current index moves the top panel one place later, so it renders
        // over this view.
        fv.transform.SetSiblingIndex(game.topPanel.transform.GetSiblingIndex());
		fv.Populate (game);

		return fv;
	}
	#endregion

	void Awake ()
	{
		SOLDANO.BackStack.Register (this);
	}

	public void Populate (Game game)
	{
		this.game = game;

		int amount = 0;

		GameObject lastInstance = null;
		for (int i = 0; i < game.family.members.Count; i++) {
			FamilyMember member = game.family.members [i];
			if (!member.active) {
				continue;
			}

			GameObject instance = null;
			// The first active member fills entryPrefab itself, which is already a child of the
			// view, so no empty template row is left showing. Later members get clones.
			if (amount == 0) {
				instance = entryPrefab;
			} else {
				instance = Instantiate (entryPrefab, scrollContainer);
			}

			FamilyViewEntry fve = instance.GetComponent<FamilyViewEntry> ();
			fve.Initialize (this);
			fve.Set (member);

			amount++;

			// Each clone is moved directly after the previous row, so rows keep the member order
			// even when other children sit in the container.
			if (lastInstance != null) {
				instance.transform.SetSiblingIndex (lastInstance.transform.GetSiblingIndex () + 1);
			}

			lastInstance = instance;
		}

		// The layout is rebuilt now so that the sizeDelta values read below reflect the new rows
		// in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate (scrollParent);
		LayoutRebuilder.ForceRebuildLayoutImmediate (scrollContainer);

		// When the content is shorter than the viewport, the viewport height is cut to the content
		// height, so a short list has no empty scroll space.
		if (scrollContainer.sizeDelta.y < Mathf.Abs (scrollParent.sizeDelta.y)) {
			Vector2 delta = scrollParent.sizeDelta;
			delta.y = scrollContainer.sizeDelta.y;
			scrollParent.sizeDelta = delta;
		}

		RefreshUpkeepValue ();

		tutorialHint.SetActive (!game.tutorials.IsPlayed (Tutorials.Step.FamilyView));
	}

	public void RefreshUpkeepValue ()
	{
		int upkeepCost = game.family.ComputeUpkeep ();
		// A positive cost is shown as a deduction, so 12 becomes "-12". Zero or a negative value
		// is printed unchanged.
		if (upkeepCost > 0) {
			upkeepCostLabel.text = "-" + upkeepCost;
		} else {
			upkeepCostLabel.text = string.Empty + upkeepCost;
		}
	}

	public void Destroy ()
	{
		Game.Get().sounds.PlayButtonTap();
		// With a GameObject argument, this resolves to Object.Destroy rather than recursing into
		// this parameterless method.
		Destroy (gameObject);
	}

	void OnDestroy ()
	{
		SOLDANO.BackStack.Unregister (this);
	}

	public void AndroidBackKey ()
	{
		Destroy ();
	}
}
