/*
 * Fills one tombstone with a history entry, showing the name, the ending's short text and the
 * range of seasons played. Tapping it opens an enlarged copy in a TombstoneView.
 */
using UnityEngine;
using UnityEngine.UI;

public class TombStone : MonoBehaviour {

    public Image image;
    public Text priestName;
    public Text deathReason;
    public Text duration;

    private GameHistory.Entry entry;

    public void Populate(GameHistory.Entry entry) {
        this.entry = entry;

        this.priestName.text = entry.displayName;
        GARROTIX.EndingManager endings = Game.Get().endings;

        this.deathReason.text = "结局: " + endings.GetShort(entry.endingID);

        // Seasons are shown 1-based. A run from season 2 to season 4 reads "3-5", and a run that
        // starts and ends in the same season shows a single number.
        if (entry.startSeason == entry.endSeason) {
            this.duration.text = "季节 " + (entry.startSeason + 1);
        }
        else {
            this.duration.text = "季节 " + (entry.startSeason + 1) + "-" + (entry.endSeason + 1);
        }
    }

    public void OnTapped() {
        TombstoneView.Spawn(Game.Get().rt, this);
    }
}
