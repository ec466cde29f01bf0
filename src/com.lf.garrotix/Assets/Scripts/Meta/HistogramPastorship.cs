/*
 * Groups the season views and the period view of one pastorship. Show prepares all of them before
 * animating any: it fills the seasons one after another and then fades in the period. Seasons must
 * be added and the period set before Show or the Compute methods run, and those methods need at
 * least one season.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class HistogramPastorship {

    public List<HistogramSeasonView> seasons { get; protected set; }
    public HistogramPeriodView period { get; protected set; }
    
    public int startSeason;
    public int endSeason;

    public HistogramPastorship() {
        this.seasons = new List<HistogramSeasonView>();
    }

    public void AddSeason(HistogramSeasonView season) {
        this.seasons.Add(season);
    }

    public void SetPeriod(HistogramPeriodView period) {
        this.period = period;
    }

    public IEnumerator Show() {
        for (int i = 0; i < this.seasons.Count; i++) {
            // Only the last season, with index Count-1, gets the highlight colours.
            this.seasons[i].PreFill(i == this.seasons.Count - 1);
        }
        this.period.PreFill();

        for (int i = 0; i < this.seasons.Count; i++) {
            // Yielding the season's enumerator waits for its fill to finish. Its label fade runs
            // on separately and overlaps the next season.
            yield return this.seasons[i].Show();
        }

        yield return period.Show();
    }
        
    public float ComputeSeasonStartPos() {
        Transform seasonT = this.seasons[0].transform;
        RectTransform rt = seasonT.parent.GetComponent<RectTransform>();

        // The season's height within its parent, as a fraction: a y of -120 in a parent 600 high
        // gives -0.2.
        return seasonT.localPosition.y / rt.sizeDelta.y;
    }

    public float ComputeSeasonEndPos() {
        Transform seasonT = this.seasons[this.seasons.Count - 1].transform;
        RectTransform rt = seasonT.parent.GetComponent<RectTransform>();

        return seasonT.localPosition.y / rt.sizeDelta.y;
    }
}
