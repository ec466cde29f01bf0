/*
 * A story character whose real identity is drawn at runtime from the random people in the
 * confession deck. Assign filters those people by the gender, wealth and profession in
 * requirements and by whether the parent story already uses them, then takes the data of one
 * random match. A non-empty family name in that data marks the character as assigned, which also
 * switches the portrait from a placeholder to the base one. Reset clears the data so that the next
 * Assign draws again, and the JSON methods persist only the chosen person's reference id.
 */
using System.Collections.Generic;
using LORNEREX;
using GARROTIX;
using SOLDANO.Cards;
using LF.UI;
using SimpleJSON;
using UnityEngine;

[CreateAssetMenu(menuName = "GARROTIX/RandomCharacter", fileName = "RandomCharacter")]
public class RandomStoryPerson : StoryPerson
{
	/// <summary>
	/// Filter used by Assign: Neutral gender, Any wealth and an empty profession each accept every
	/// candidate.
	/// </summary>
	public PersonData requirements;

    /// <summary>
    /// Until the character is assigned, every random character shows the same placeholder sprite
    /// from Resources.
    /// </summary>
    public override Sprite GetPortrait()
    {
        if (this.data != null && !string.IsNullOrEmpty(this.data.familyName))
        {
            return base.GetPortrait();
        }

        return Resources.Load<Sprite>("MiscImages/RandomPerson");
    }

	/// <summary>
	/// Does nothing if the character is already assigned or the confession deck can't be reached;
	/// otherwise the candidates are the cards of the random confession deck, each treated as a
	/// RandomPerson.
	/// </summary>
	public void Assign(Story parentStory)
	{
		if (IsAssigned())
		{
			return;
		}

		if (game == null || game.decks == null || game.decks.confessions == null) {
			return;
		}

		List<IGameCard> cards = game.decks.confessions.random.CreateCardArray ();
		List<RandomPerson> people = new List<RandomPerson>();

		// Cast them to random person.
		for (int i = 0; i < cards.Count; ++i) {
			var card = cards [i];
			RandomPerson person = card as RandomPerson;

			// Check all the requirements.
			if (requirements.gender != IPerson.Gender.Neutral && requirements.gender != person.gender)
			{
				continue;
			}

			// Wealth
			if (requirements.wealth != IPerson.Wealth.Any && requirements.wealth != person.wealth)
			{
				continue;
			}

			// Profession
			if (!string.IsNullOrEmpty(requirements.profession) && requirements.profession != person.GetProfession())
			{
				continue;
			}

			// Ensure there isn't already a person who shares this persona.
			if (parentStory.characters.Find(x => x.person == person) != null)
			{
				continue;
			}

			people.Add(person);
		}

		// With no match the data is left as it was, so IsAssigned stays false and the placeholder
		// portrait remains.
		if (people.Count == 0)
		{
			Debug.LogWarning("[RandomStoryPerson] Cannot find a valid person to satisfy requirements.");
			return;
		}
		else
		{
			// Pick one of the matching people at random.
			var chosen = Random.Range(0, people.Count);
			this.data = people[chosen].data;
		}
	}

    /// <summary>
    /// Same test as GetPortrait: assigned means the data exists and has a non-empty family name.
    /// </summary>
    public bool IsAssigned()
    {
        return this.data != null && !string.IsNullOrEmpty(this.data.familyName);
    }

    public override void Reset()
    {
        base.Reset();
        this.data = null;
    }

    /// <summary>
    /// Prefers this character's own voice set, taking a random clip when no sin is given and
    /// otherwise the clip for the sin's type and extreme; if that yields nothing, the base voice is
    /// used.
    /// </summary>
    public override AudioClip GetVoice(Sin sin, bool fallbackSpecial)
	{
		AudioClip clip = null;

		if (this.voice != null)
		{
			if (sin == null) {
				clip = this.voice.GetRandom ();
			} else {
				clip = this.voice.GetSound(sin.data.deadlySin, sin.data.extreme, fallbackSpecial);
			}
		}

		if (clip != null) {
			return clip;
		}

        return base.GetVoice(sin, fallbackSpecial);
    }

	/// <summary>
	/// Restores the character by looking up the saved id among the deck's random people; an empty
	/// or unknown id only logs a warning and leaves data untouched.
	/// </summary>
	public override void FromJSON (JSONNode root)
	{
		var id = (string)root ["id"];
        this.game = Game.Get();

		if (!string.IsNullOrEmpty (id)) {
			var found = this.game.decks.GetRandomPerson (id);
			if (found != null) {
				this.data = found.data;
			} else {
				Debug.LogWarning ("[RandomStoryPerson] Cannot find RandomPerson of id: " + id);
			}
		} else {
			Debug.LogWarning ("[RandomStoryPerson] Cannot load RandomStoryPerson from id: -1.");
		}
		
	}

	/// <summary>
	/// Only the id is written, so an unassigned character saves as an empty object and FromJSON
	/// then finds no id.
	/// </summary>
	public override JSONNode ToJSON ()
	{
		JSONClass root = new JSONClass ();

		if (this.data != null) {
			root ["id"] = this.data.GetRefID ();
		}

	    return root;
	}

}
