/*
 * Shows the parish screen: the active macro deck's icon and title, a confessions tally, and a
 * buildings sub-panel. Spawn instantiates the prefab before the top panel and calls Populate.
 * Populate fills the header and then runs PopulateBuildings. PopulateBuildings builds one button
 * per displayable deck and leaves the sub-panel hidden until OnBuildingsClicked swaps it in for
 * rootParent. Close and the back key step back from the sub-panel first, and destroy the view only
 * from the root page.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class ParishView : MonoBehaviour, SOLDANO.BackKeyReceiver
{
	public GameObject rootParent;

	public Image parishIcon;
	public Button buildingsBtn;
	public Button employeesBtn;
	public Text title;
	public Text confessionsLabel;

	[Space (10f)]
	public GameObject buildingsPanel;
	public RectTransform buildingContainer;
	public GameObject buildingEntry;

	Game game;

	#region Static
	public static ParishView Spawn (Game game)
	{
		GameObject prefab = game.uiPrefabs.ParishViewPrefab;
		GameObject obj = Instantiate (prefab, game.rt);
		ParishView pv = obj.GetComponent<ParishView> ();
        pv.transform.SetSiblingIndex(game.topPanel.transform.GetSiblingIndex());
		pv.Populate (game);

		return pv;
	}
	#endregion

	void Awake ()
	{
		SOLDANO.BackStack.Register (this);
	}

	public void Populate (Game game)
	{
		this.game = game;

		buildingsPanel.SetActive (false);

		// The employees button appears only after the Employees tutorial step has been played.
		if (game.tutorials.IsPlayed (Tutorials.Step.Employees)) {
			employeesBtn.gameObject.SetActive (true);
		} else {
			employeesBtn.gameObject.SetActive (false);
		}

		GameDeckDefinition activeMacro = game.missions.GetActiveMacroDeck ();
		// With no active macro deck, the icon is hidden and the title keeps whatever text the
		// prefab had.
		if (activeMacro == null) {
			parishIcon.gameObject.SetActive (false);
		} else {
			parishIcon.gameObject.SetActive (true);
			parishIcon.sprite = activeMacro.header;
			title.gameObject.SetActive (true);
			title.text = activeMacro.progressViewName;
		}

		int totalPeople = 0;
		int confessedPeople = 0;
		// Both counters start at zero and are filled through ref. A result of 7 confessed out of
		// 20 people reads "7/20" followed by the fixed label.
		game.ComputeSeasonCompletedPercent (ref totalPeople, ref confessedPeople);
		string seasonSummary = confessedPeople + "/" + totalPeople + " 人们认罪了";

		confessionsLabel.text = seasonSummary;

		PopulateBuildings();
	}

	void PopulateBuildings()
    {
		// The panel is switched on only while its entries are built and is hidden again at the
		// end.
		buildingsPanel.SetActive (true);
		var allActiveBuildings = game.decks.decks;
		int amount = 0;
		foreach (var keyValue in allActiveBuildings) {
			var deck = keyValue.Value;
			if (!deck.ShouldDisplay()) {
				continue;
			}
			GameObject instance = null;
			// The first displayable deck reuses buildingEntry, and the later ones are cloned into
			// buildingContainer.
			if (amount == 0) {
				instance = buildingEntry;
			} else {
				instance = Instantiate (buildingEntry, buildingContainer);
				instance.transform.SetSiblingIndex (instance.transform.GetSiblingIndex () + 1);
			}

			Button instanceBtn = instance.GetComponent<Button>();
			Image icon = instance.transform.Find ("Sprite").GetComponent<Image> ();
			Text label = instance.transform.Find ("Text").GetComponent<Text> ();

			icon.sprite = deck.icon;
			label.text = deck.improvementName;
			// Clearing the listeners first keeps the reused template from collecting duplicate
			// handlers if Populate runs again.
			instanceBtn.onClick.RemoveAllListeners();
			// deck is declared inside the loop body, so each button's handler captures its own
			// deck.
			instanceBtn.onClick.AddListener(()=>
			{
				ImprovementPopup.SpawnDry(game.rt, deck);
			});
			amount++;
		}

		// With no displayable deck, the buildings button is hidden, because the sub-panel would be
		// empty.
		if (amount == 0) {
			buildingsBtn.gameObject.SetActive(false);
		}
		buildingsPanel.SetActive (false);
	}

	public void OnBuildingsClicked ()
	{
		Game.Get().sounds.PlayButtonTap();
		rootParent.SetActive (false);
		buildingsPanel.SetActive (true);
	}

	public void OnEmployeesClicked()
    {
		Game.Get().sounds.PlayButtonTap();
	}

	public void Close ()
	{
		Game.Get().sounds.PlayButtonTap();
		// The check on the sub-panel decides whether Close acts as "back" or as "close the view".
		if (buildingsPanel.activeInHierarchy) {
			buildingsPanel.SetActive (false);
			rootParent.SetActive (true);
		} else {
			Destroy (gameObject);
		}
	}

	void OnDestroy ()
	{
		SOLDANO.BackStack.Unregister (this);
	}

	public void AndroidBackKey ()
	{
		Close ();
	}
}
