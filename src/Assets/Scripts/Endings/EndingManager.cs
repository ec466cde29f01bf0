/*
 * Builds a table of endings from a CSV asset, one per row keyed by its Trigger column, and loads
 * each row's sprite and sound from Resources by ArtID. Game code reports endings through
 * OnEndingOccured, which counts them and grants an ending's reward on its first occurrence.
 * Lookups by id fall back to defaults for unknown ids. ToJSON and FromJSON carry only per-ending
 * progress, so the constructor must have loaded the CSV before FromJSON can match saved ids.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace GARROTIX {
	public class EndingManager {
		public Dictionary<string, Ending> endings {get; protected set;}
		public Sprite endingLockedSprite {get; protected set;}

		public EndingManager(TextAsset endingAsset) {
			// With no asset, the constructor logs a warning and returns early, and the dictionary
			// stays unset.
			if (endingAsset == null) {
				Debug.LogWarning("[EndingManager] Cannot load endings.");
				return;
			}

			endings = new Dictionary<string, Ending>();

			SOLDANO.CSVReader reader = new SOLDANO.CSVReader(endingAsset.bytes);
			for(int i=0; i<reader.data.Count; i++) {
				SOLDANO.CSVData line = reader.data[i];
				string trigger = line["Trigger"];
				string art = line["ArtID"];

				Ending e = new Ending();
				e.id = trigger;
				e.description = line["Description"];
				e.content = line["Content"];
				e.shortReason = line["ShortReason"];
				e.aceComment = line["AceComment"];
				e.achievement = line["Achievement"];
				e.reward = line["Reward"];
				e.rewardDescription = line["Reward Description"];

				// Assets are looked up as "Deaths/Graphics/<ArtID>" and "Deaths/Sounds/<ArtID>". A
				// missing one is logged and left null, and loading continues.
				e.graphic = Resources.Load<Sprite>("Deaths/Graphics/" + art);
				if (e.graphic == null) {
					Debug.LogWarning("[EndingManager] Cannot load graphic for " + art);
				}

				e.sound = Resources.Load<AudioClip>("Deaths/Sounds/" + art);
				if (e.sound == null) {
					Debug.LogWarning("[EndingManager] Cannot load sound for " + art);
				}

				// Indexer assignment means a later row with the same Trigger replaces an earlier
				// one.
				endings[trigger] = e;
			}
			endingLockedSprite = Resources.Load<Sprite>("Deaths/Graphics/00 Locked");
		}

		public void OnEndingOccured(string endingID) {
			if (endings.ContainsKey(endingID)) {
				endings[endingID].timesOccured++;
				// The count moves from 0 to 1 only once, so the reward is added and the game saved
				// on the first occurrence alone; later occurrences only raise the count.
				if (endings[endingID].timesOccured == 1) {
					Game.Get().bonuses.AddBonus(endings[endingID].reward);
					 SaveManager.Save(Game.Get());
				}
			} else {
				Debug.LogWarning("[EndingManager] Invalid ending id " + endingID + ".\n\nPlease contact dev!!!");
			}
		}

		public string Get(string id) {
			if (endings.ContainsKey(id)) {
				return endings[id].content;
			}
			Debug.LogWarning("[EndingManager] Invalid ending id " + id + ".\n\nPlease contact dev!!!");
			return null;
		}

		public string GetShort(string id) {
			if (endings.ContainsKey(id)) {
				return endings[id].shortReason;
			}
			return "Unknown";
		}

		public string GetEndingComment(string id) {
			if (endings.ContainsKey(id)) {
				return endings[id].aceComment;
			}
			return "We don't know what happened with your predecessor... He just vanished.";
		}

		public Sprite GetIllustration(string id) {
			if (endings.ContainsKey(id)) {
				return endings[id].graphic;
			}
			return null;
		}

		public AudioClip GetClip(string id) {
			if (endings.ContainsKey(id)) {
				return endings[id].sound;
			}
			return null;
		}

		public JSONNode ToJSON() {
			JSONClass root = new JSONClass();

			JSONArray endingsD = new JSONArray();
			foreach (var entry in endings) {
				endingsD.Add(entry.Value.ToJSON());
			}
			root["endings"] = endingsD;

			return root;
		}

		/// <summary>
		/// Saved entries whose id is not in the CSV are logged and skipped. Endings missing from
		/// the save keep their current counts.
		/// </summary>
		public void FromJSON(JSONNode root) {
			JSONArray endingsD = root["endings"].AsArray;

			for (int i = 0; i < endingsD.Count; i++) {
				var id = (string) endingsD[i]["id"];

				if (endings.ContainsKey(id)) {
					endings[id].FromJSON(endingsD[i]);
				} else {
					Debug.LogWarning("[EndingManager] Cannot find ending: " + id);
				}
			}
		}
	}
}
