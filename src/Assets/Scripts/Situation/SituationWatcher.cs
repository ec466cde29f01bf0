/*
 * Keeps a rolling history of played situations and of day and season boundaries. Each situation is
 * stored with the bucket snapshot taken when it was played.
 */
using System.Collections.Generic;

namespace GARROTIX {

	public class SituationWatcher {

		public SituationWatcher() {
			entries = new List<Entry>();
		}

		public enum EntryType {
			Situation,
			DayEnd,
			SeasonEnd,
		}

		public struct Entry {
			public EntryType type;
			public ISituation situation;
			public BucketSnapshot snapshot;
		}

		private const int trackedItems = 10;

		public List<Entry> entries { get; protected set; }

		public void OnSituationPlayed(ISituation situation, BucketSnapshot snapshot) {
			Entry entry;
			entry.type = EntryType.Situation;
			entry.situation = situation;
			entry.snapshot = snapshot;
			AddEntry(entry);
		}

		public void OnDayEnd() {
			Entry entry = new Entry();
			entry.type = EntryType.DayEnd;
			entry.situation = null;
			AddEntry(entry);
		}

		public void OnSeasonEnd() {
			Entry entry = new Entry();
			entry.type = EntryType.SeasonEnd;
			entry.situation = null;
			AddEntry(entry);
		}

		/// <summary>
		/// Entries are trimmed from the front, so adding an eleventh entry drops the oldest and the
		/// list never holds more than ten.
		/// </summary>
		private void AddEntry(Entry e) {
			entries.Add(e);

			while (entries.Count > trackedItems) {
				entries.RemoveAt(0);
			}
		}

	}
}
