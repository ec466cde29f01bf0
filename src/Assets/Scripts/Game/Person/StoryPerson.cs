/*
 * Character asset for story people. Initialize reads the linked CSV into sin data grouped by its
 * "Deck Requirement" column. When one of those decks is unlocked, its rows become StoryPersonSin
 * cards in the person's own SinCardDealer, and the person joins the story confession deck.
 * Profession and wealth can be overridden, and the dealer, the overrides and the in-use and seen
 * flags round-trip through JSON. The same asset serves as an achievement that counts as unlocked
 * once the person is set in use.
 */
using System;
using System.Collections.Generic;
using SOLDANO;
using LORNEREX;
using GARROTIX;
using SimpleJSON;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "GARROTIX/Character", fileName = "New Character")]
public class StoryPerson : IPerson, IAchievable {
	
	/// <summary>
	/// Linked text asset used to load sin data.
	/// </summary>
	public TextAsset sinDataPool;

	public Sprite portrait;
	public Faction faction;
	public bool hideProfessionTag;

	public PersonSoundData voice;

	[HideInInspector] public bool achievementEnabled;
	[HideInInspector] public string achievementName;
	[HideInInspector] public string achievementDescription;

	protected Game game;

	/// <summary>
	/// Keyed by the CSV deck requirement, and each list keeps CSV row order.
	/// </summary>
	Dictionary<string, List<SinData>> sinData; // deck -> sindata
	SinCardDealer sinDealer;
	
	[HideInInspector] public string overrideProfession = string.Empty;
	/// <summary>
	/// Wealth.Invalid means no override, so GetWealth falls back to the base value.
	/// </summary>
	[HideInInspector] public IPerson.Wealth overrideWealth = Wealth.Invalid;
	bool isInUse = false;

	bool achievementSeen = false;

	public override void Initialize(IBBContext context) {
		base.Initialize(context); // for Graph

		this.game = context as Game;
		this.sinDealer = new SinCardDealer(game);

		// Load data pool
		sinData = new Dictionary<string, List<SinData>>();
		// Without a pool the dictionary stays empty, so OnDeckUnlocked never adds sins for this
		// person.
		if (sinDataPool == null) {
			return;
		}

		CSVReader csv = new CSVReader(sinDataPool.bytes);
		for (int i = 0; i < csv.data.Count; ++i) {
			CSVData row = csv.data[i];

			SinData data = SinData.FromCSV(row, game.sins);
			// Each row's deck is set to this asset's name, not to the deck requirement used as the
			// dictionary key.
			data.deck = name;

			var deck = row["Deck Requirement"];
			if (!sinData.ContainsKey(deck)) {
				sinData[deck] = new List<SinData>();
			}

			sinData[deck].Add(data);
		}
	}

	public void OnDeckUnlocked(string deckName) {
		// A deck with no rows for this person leaves both the dealer and the story deck unchanged.
		if (sinData.ContainsKey(deckName)) {
			List<ISin> tmpSins = new List<ISin>();

			var sins = sinData[deckName];
			sins.ForEach(x => {
				tmpSins.Add(new StoryPersonSin(game, x));
			});

			sinDealer.Append(tmpSins);
			game.decks.confessions.story.Append(this);
		}
	}

	public ISin GetSin() {
		return sinDealer.GetNextSin(this);
	}

	/// <summary>
	/// Scans every deck list and returns the first entry whose id matches, or null if none does.
	/// </summary>
	public SinData GetSinData(int id) {
		foreach (var item in sinData) {
			for (int i = 0; i < item.Value.Count; ++i) {
				if (item.Value[i].id == id) {
					return item.Value[i];
				}
			}
		}

		return null;
	}

	public Sin ExtractSin(int id) {
		return sinDealer.FindSin(id);
	}

    public override Sprite GetPortrait() {
        if (portrait != null) return portrait;

        return base.GetPortrait();
    }

	public override AudioClip GetVoice(Sin sin, bool fallbackSpecial) {
		AudioClip clip = null;

		if (voice != null) {
			// Without a sin the special clip is used. If no clip is found, the base class voice is
			// returned instead.
			if (sin == null) {
				clip = voice.special;
			} else {
				clip = voice.GetSound(
					sin.data.deadlySin,
					sin.data.extreme,
					fallbackSpecial
				);
			}
		}

		if (clip != null) return clip;
		return base.GetVoice(sin, fallbackSpecial);
	}

	public override string GetProfession() {
		if (string.IsNullOrEmpty(overrideProfession))
			return base.GetProfession();

		return overrideProfession;
	}

	public override Wealth GetWealth() {
		if (overrideWealth == Wealth.Invalid)
			return base.GetWealth();

		return overrideWealth;
	}

	/// <summary>
	/// Clears only per-run state. isInUse and achievementSeen survive until ResetPersistent.
	/// </summary>
	public virtual void Reset() {
		overrideProfession = String.Empty;
		overrideWealth = Wealth.Invalid;

		this.sinDealer = new SinCardDealer(game);
	}

	public void ResetPersistent() {
		this.isInUse = false;

		this.achievementSeen = false;
	}

	public void SetInUse() {
		this.isInUse = true;
	}

	public override void FromJSON(JSONNode root) {
		this.overrideProfession = root["newProfession"];
		this.overrideWealth = (Wealth)root["newWealth"].AsInt;

		// A fresh dealer is built before loading, so the restored state does not mix with cards
		// dealt earlier.
		this.sinDealer = new SinCardDealer(game);
		this.sinDealer.FromJSON(root["sinDealer"], null);


		this.isInUse = root["isInUse"].AsBool;

		this.achievementSeen = root["achievementSeen"].AsBool;
	}

	public override JSONNode ToJSON() {
		JSONClass root = new JSONClass();
		root["type"] = "storyCharacter";
		root["id"] = this.name;

		root["newProfession"] = this.overrideProfession;
		root["newWealth"].AsInt = (int)this.overrideWealth;

		root["sinDealer"] = this.sinDealer.ToJSON();

		root["isInUse"].AsBool = this.isInUse;

		root["achievementSeen"].AsBool = achievementSeen;

		return root;
	}

	public string GetTitle() {
		return achievementName;
	}

	public string GetDescription() {
		return achievementDescription;
	}



	public Sprite GetIcon() {
		return GetPortrait();
	}

	public string GetReward() {
		return null;
	}

	public bool IsUnlocked() {
		return isInUse;
	}

	public bool IsUnseen() {
		return !achievementSeen;
	}

	public void SetSeen() {
		achievementSeen = true;
	}
}
