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
            this.seasons[i].PreFill(i == this.seasons.Count - 1);
        }
        this.period.PreFill();

        for (int i = 0; i < this.seasons.Count; i++) {
            yield return this.seasons[i].Show();
        }

        yield return period.Show();
    }
        
    public float ComputeSeasonStartPos() {
        Transform seasonT = this.seasons[0].transform;
        RectTransform rt = seasonT.parent.GetComponent<RectTransform>();

        float res = seasonT.localPosition.y / rt.sizeDelta.y;
        return res;
    }

    public float ComputeSeasonEndPos() {
        Transform seasonT = this.seasons[this.seasons.Count - 1].transform;
        RectTransform rt = seasonT.parent.GetComponent<RectTransform>();

        float res = seasonT.localPosition.y / rt.sizeDelta.y;
        return res;
    }
}

public class HistogramSeasonView : MonoBehaviour {

    Image fill;
    RawImage marker;
    Text label;

    void Awake() {
        this.fill = this.transform.Find("Fill").GetComponent<Image>();
        this.marker = this.transform.Find("MarkerOn").GetComponent<RawImage>();
        this.label = this.transform.Find("Label").GetComponent<Text>();
    }

    public void Populate(int season, bool showLabel, bool isActive) {

        if (showLabel) {
            this.label.enabled = true;
            this.label.text = "Season " + season;
        }
        else {
            this.label.enabled = false;

            if (!isActive) {
                this.marker.enabled = false;
            }
        }

        if (isActive) {
            this.fill.enabled = true;
            this.marker.color = Histogram.active;
        }
        else {
            this.fill.enabled = false;
            this.marker.color = Histogram.inactive;
        }
    }

    public void PreFill(bool isLastSeason) {

        if (isLastSeason) {
            this.label.color = Histogram.highlight;
            this.marker.color = Histogram.highlight;
        }

        SOLDANO.ColorUtils.SetTransparent(this.label);
        SOLDANO.ColorUtils.SetTransparent(this.marker);

        this.fill.fillAmount = 0.0f;
    }

    public IEnumerator Show() {

        {
            float duration = 0.33f;
            float accum = 0f;

            while (accum < duration) {
                accum += Time.deltaTime;
                float p = accum / duration;
                fill.fillAmount = p;
                yield return null;
            }
        }

        StartCoroutine(this.PostShow());
    }
        
    private IEnumerator PostShow() {

        float duration = 0.33f;
        float accum = 0f;

        while (accum < duration) {
            accum += Time.deltaTime;
            float p = accum / duration;

            SOLDANO.ColorUtils.SetOpacity(this.label, p);
            SOLDANO.ColorUtils.SetOpacity(this.marker, p);

            yield return null;
        }
    }
}

public class HistogramPeriodView : MonoBehaviour {

    Image graphic;
    Image marker;
    Text priestName;

    CanvasGroup self;

    void Awake() {
        this.graphic = this.transform.Find("Graphic").GetComponent<Image>();
        this.marker = this.transform.Find("Marker").GetComponent<Image>();
        this.priestName = this.transform.Find("Priest").GetComponent<Text>();

        this.self = this.GetComponent<CanvasGroup>();
    }

    public void Populate(string priest, Color c) {
        this.priestName.color = this.marker.color = this.graphic.color = c;
        this.priestName.text = priest;
    }

    public void PreFill() {
        this.self.alpha = 0f;

        this.graphic.color = Histogram.highlight;
        this.priestName.color = Histogram.highlight;
        this.marker.color = Histogram.highlight;
    }

    public IEnumerator Show() {
        float duration = 0.5f;
        float accum = 0f;

        while (accum < duration) {
            accum += Time.deltaTime;
            float p = accum / duration;

            this.self.alpha = p;

            yield return null;
        }
    }
}
