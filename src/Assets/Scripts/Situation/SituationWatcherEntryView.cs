/*
 * Fills one row of the situation history list with a portrait, a text line that depends on the
 * situation's type, a background that highlights the active situation, and a click callback
 * supplied by the list view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SituationWatcherEntryView : MonoBehaviour {
	public Image portrait;
	public Image background;
	public Text description;
	public Button button;

	private static Color randomColor = new Color(125 / 255f, 125 / 255f, 125 / 255f);
	private static Color scriptedColor = new Color(173 / 255f, 173 / 255f, 000 / 255f);
	private static Color storyColor = new Color(191 / 255f, 130 / 255f, 021 / 255f);
	private static Color currentColor = new Color(191 / 255f, 130 / 255f, 021 / 255f);

	public void Populate(GARROTIX.ISituation situation, UnityAction callback) {
		IPerson person = situation.GetPerson();

		portrait.sprite = person.GetPortrait();

		// Random situations show the sin's own text. The other types show a type tag, with the
		// person's full name and colored profession on separate lines.
		if (situation.type == GARROTIX.ISituation.Type.Random) {
			GARROTIX.RandomSituation rs = situation as GARROTIX.RandomSituation;
			GARROTIX.Sin sin = rs.GetSin();
			if (sin != null) {
				description.text = sin.data.text;
			} else {
				description.text = "An error occured when trying to fetch sin information.";
			}
		} else if (situation.type == GARROTIX.ISituation.Type.Scripted) {
			description.text = "[Script]\n" + person.GetFullName() + "\n" + person.GetProfessionColored();

		} else if (situation.type == GARROTIX.ISituation.Type.Story) {
			description.text = "[Story]\n" + person.GetFullName() + "\n" + person.GetProfessionColored();

		} else if (situation.type == GARROTIX.ISituation.Type.Challenge) {
			description.text = "[Challenge]\n" + person.GetFullName() + "\n" + person.GetProfessionColored();

		} else if (situation.type == GARROTIX.ISituation.Type.Character) {
			description.text = "[Character]\n" + person.GetFullName() + "\n" + person.GetProfessionColored();
	  }	

		// The row for the situation currently active in the handler gets the highlight color, and
		// every other row gets the grey one.
		if (situation == Game.Get().situationHandler.GetActive()) {
			background.color = currentColor;
		} else {
			background.color = randomColor;
		}

		button.onClick.AddListener(callback);
	}
}
