/*
 * Awake finds the Fill, MarkerOn and Label children by name. Populate sets the label text, the
 * marker colour and whether the fill is shown, according to the season. PreFill empties the fill
 * and makes the label and marker transparent, highlighting them when the season is the last one.
 * Show grows the fill over 0.33 s and then hands off to PostShow, which fades the label and marker
 * in over another 0.33 s while the caller moves on.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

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

        // With the label shown ("Season 3") the marker is left visible even when the season is
        // inactive.
        if (showLabel) {
            this.label.enabled = true;
            this.label.text = "Season " + season;
        }
        else {
            this.label.enabled = false;

            // The marker is hidden only when both the label is hidden and the season is inactive.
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

        // The label and marker start transparent so that PostShow can fade them in.
        SOLDANO.ColorUtils.SetTransparent(this.label);
        SOLDANO.ColorUtils.SetTransparent(this.marker);

        // The fill starts empty, and Show grows it back.
        this.fill.fillAmount = 0.0f;
    }

    public IEnumerator Show() {

        {
            float duration = 0.33f;
            float accum = 0f;

            while (accum < duration) {
                accum += Time.deltaTime;
                float p = accum / duration;
                // The fill reaches 1 over 0.33 s, with p rising from 0 each frame.
                fill.fillAmount = p;
                yield return null;
            }
        }

        // PostShow is started as its own coroutine rather than yielded, so the caller resumes once
        // the fill ends. This needs the object to be active.
        StartCoroutine(this.PostShow());
    }
        
    private IEnumerator PostShow() {

        float duration = 0.33f;
        float accum = 0f;

        while (accum < duration) {
            accum += Time.deltaTime;
            float p = accum / duration;

            // The label and marker share the same opacity at every step of the fade.
            SOLDANO.ColorUtils.SetOpacity(this.label, p);
            SOLDANO.ColorUtils.SetOpacity(this.marker, p);

            yield return null;
        }
    }
}
