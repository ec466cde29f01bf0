/*
 * Holds one ending's text from a CSV row, its loaded sprite and sound, and a count of how often it
 * has occurred, and exposes them through the achievement interface. Only the id, the count and the
 * seen flag go into save data; the text and the assets are refilled from the CSV on load.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX {
	[Serializable]
	public class Ending : IAchievable {
		// Json fields
		public string id;				// File Trigger
		public string description;		// File Description
		public string content;			// File Content
		public string shortReason;		// File ShortReason
		public string aceComment;		// File AceComment
		public string achievement;		// File Achievement
		public string reward;			// File Reward
		public string rewardDescription;// File Reward Description
		public int timesOccured;		// Game data

		private bool achievementSeen;	

		// In-game fields
		public Sprite graphic;
		public AudioClip sound;

		public string GetTitle() { return shortReason; }
		public string GetDescription() { return description; }
		public Sprite GetIcon() { return graphic; }
		public string GetReward() { return rewardDescription; }
		/// <summary>
		/// An ending counts as unlocked once it has occurred at least once.
		/// </summary>
		public bool IsUnlocked() { return timesOccured>0; }
		public bool IsUnseen() { return !achievementSeen; }
		public void SetSeen() { achievementSeen = true; }
		public JSONNode ToJSON() {
			JSONClass root = new JSONClass();
			root["id"] = id;
			root["occurences"].AsInt = timesOccured;
			root["achievementSeen"].AsBool = achievementSeen;
			return root;
		}

		/// <summary>
		/// The id is not read here, because EndingManager.FromJSON matches entries by id before it
		/// calls this.
		/// </summary>
		public void FromJSON(JSONNode root) {
			this.timesOccured = root["occurences"].AsInt;
			this.achievementSeen = root["achievementSeen"].AsBool;
		}
	}
}
