/*
 * Builds a vertical, scrollable timeline of past game history inside a UI scroll view. Populate
 * walks each finished history entry, spawning one season object per season it covers and one
 * period bar sized to span them, and groups both in a HistogramPastorship. It then pads the top
 * with unlabelled inactive seasons. Each new season becomes the content's first sibling, so later
 * seasons stack above earlier ones. Afterwards the view either jumps to, or scrolls over one
 * second toward, the last pastorship's end when that pastorship reaches season index 9 or beyond.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Histogram : MonoBehaviour {
    public GameObject seasonPrefab;
    public GameObject periodPrefab;
    public ScrollRect scroller;
    public RectTransform content;

    /// <summary>
    /// Holds seasons in creation order, so AddPeriod can look one up by index.
    /// </summary>
    List<GameObject> spawnedSeasons;
    List<HistogramPastorship> pastorships; 

    public static Color inactive = new Color(117f / 255f, 46f / 255f, 25f / 255f);
    public static Color active = new Color(204f / 255f, 81f / 255f, 43f / 255f);
    public static Color highlight = new Color(0f, 178f / 255f, 131f / 255f);

    /// <summary>
    /// The lists are created here and never cleared, so Populate must run after Awake, and a second
    /// call appends to the earlier results.
    /// </summary>
    void Awake() {
        spawnedSeasons = new List<GameObject>();
        pastorships = new List<HistogramPastorship>();
    }

    public void Populate(GameHistory history, bool doAnimation) {
        int totalSeasons = 0;

        for (int i = 0; i < history.entries.Count; i++) {
            GameHistory.Entry entry = history.entries[i];

            // An endSeason of -1 marks an unfinished entry, which is skipped entirely.
            if (entry.endSeason == -1) {
                Debug.LogWarning("[Histogram] Shouldn't be displayed with active game. You shouldn't see this menu.");
                continue;
            }

            HistogramPastorship pastorship = new HistogramPastorship();

            pastorship.startSeason = entry.startSeason;
            pastorship.endSeason = entry.endSeason;

            for (int s = entry.startSeason; s <= entry.endSeason; s++) {
                bool isLast = s == entry.endSeason;
                // Season indices start at 0 but the number passed is one-based, and only an
                // entry's final season gets a label.
                HistogramSeasonView view = AddSeason(s + 1, isLast, true);
                pastorship.AddSeason(view);
                totalSeasons++;
            }

            int duration = entry.endSeason - entry.startSeason;

            // Duration is inclusive: an entry from season 2 to 4 gives 4 - 2 = 2, so 3 seasons are
            // passed. The bar is attached to spawnedSeasons[endSeason], which is the entry's last
            // season only when entries cover seasons from 0 without gaps.
            HistogramPeriodView periodView = AddPeriod(entry.endSeason, duration + 1, entry.displayName);
            pastorship.SetPeriod(periodView);

            pastorships.Add(pastorship);
        }

        // Short histories get ten filler seasons, longer ones get five.
        if (totalSeasons <= 5) {
            for (int i = 0; i < 10; i++) {
                AddSeason(totalSeasons + i, false, false);
            }
        }
        else {
            for (int i = 0; i < 5; i++) {
                AddSeason(totalSeasons + i, false, false);
            }
        }

        // Needed for initial scroller position.
        Canvas.ForceUpdateCanvases();

        if (doAnimation) {
            StartCoroutine(Show());
        }
        else {
            if (pastorships.Count > 0) {
                HistogramPastorship lastPastorship = pastorships[pastorships.Count - 1];
                // Below index 9 the default scroll position is kept.
                if (lastPastorship.endSeason >= 9) {
                    scroller.verticalNormalizedPosition = lastPastorship.ComputeSeasonEndPos();
                }
            }
        }
    }

    public HistogramSeasonView AddSeason(int season, bool showLabel, bool isActive) {
        GameObject seasonObj = GameObject.Instantiate(seasonPrefab, content);
        seasonObj.name = "Season" + season;

        HistogramSeasonView seasonView = seasonObj.GetComponent<HistogramSeasonView>();
        seasonView.Populate(season, showLabel, isActive);

        seasonObj.transform.SetAsFirstSibling();

        spawnedSeasons.Add(seasonObj);

        return seasonView;
    }

    public HistogramPeriodView AddPeriod(int startFrom, int duration, string priestName) {
        GameObject seasonObj = spawnedSeasons[startFrom];
        GameObject periodObj = GameObject.Instantiate(periodPrefab, seasonObj.transform);
        periodObj.name = "Priesthood";
        HistogramPeriodView view = periodObj.GetComponent<HistogramPeriodView>();
        view.Populate(priestName, active);

        // This should be perfect if we always anchor the bottoms.
        // Otherwise we need to account for the anchor being not at the bottom.
        float seasonHeight = seasonObj.GetComponent<RectTransform>().sizeDelta.y;

        RectTransform rt = view.GetComponent<RectTransform>();
        // Height grows with the season count: 3 seasons of height 40 give a bar of 120.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, duration * seasonHeight);

        return view;
    }

    void Update() {
        // Pressing the 9 key replays Show, starting another coroutine on each press.
        if (Input.GetKeyDown(KeyCode.Alpha9)) {
            StartCoroutine(Show());
        }
    }

    IEnumerator Show() {
        if (pastorships.Count == 0) {
            Debug.LogWarning("[Histogram] Shouldn't reach this menu with 0 pastorships.");
            yield break;
        }

        // The last pastorship's own animation runs on a separate coroutine alongside the scroll
        // below.
        StartCoroutine(pastorships[pastorships.Count - 1].Show());

        // If this Pastorship doesn't end below the threshold there's nothing more to do
        HistogramPastorship lastPastorship = pastorships[pastorships.Count - 1];
        if (lastPastorship.endSeason < 9) {
            yield break;
        }

        // Compute target scroll positions
        float startNormPos;
        if (pastorships.Count == 1) {
            // With a single pastorship the scroll starts from the very bottom (0); otherwise it
            // starts where the last pastorship begins.
            startNormPos = 0f;
        }
        else {
            startNormPos = lastPastorship.ComputeSeasonStartPos();
        }

        float endNormPos = lastPastorship.ComputeSeasonEndPos();

        scroller.verticalNormalizedPosition = startNormPos;
        float duration = 1f;
        float accum = 0f;
        // Lerp clamps its factor to 1, and the loop runs until accum exceeds duration, so the
        // final frame lands exactly on endNormPos.
        while (accum <= duration) {
            accum += Time.deltaTime;
            scroller.verticalNormalizedPosition = Mathf.Lerp(startNormPos, endNormPos, accum / duration);
            yield return null;
        }
    }

}
