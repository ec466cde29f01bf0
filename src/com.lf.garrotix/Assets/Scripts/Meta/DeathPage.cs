/*
 * Fills a fixed row of tombstones from history entries and hides the stones that have no entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathPage : MonoBehaviour {

    public TombStone[] stones;

    public void SetEntries(List<GameHistory.Entry> entries) {

        // If there are more entries than stones, the method logs a warning and returns without
        // filling any stone.
        if (entries.Count > this.stones.Length) {
            Debug.LogWarning("[DeathPage] This should't happen...");
            return;
        }

        for (int i = 0; i < this.stones.Length; i++) {
            if (i < entries.Count) {
                this.stones[i].Populate(entries[i]);
            }
            else {
                this.stones[i].gameObject.SetActive(false);
            }
        }
    }
}
