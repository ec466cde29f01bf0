/*
 * Awake finds the Graphic, Marker and Priest children by name and the CanvasGroup on this object.
 * Populate colours all three children, PreFill hides the whole view and switches it to the
 * highlight colour, and Show fades it in over half a second.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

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
        // The chained assignment gives the name, marker and graphic the same colour.
        this.priestName.color = this.marker.color = this.graphic.color = c;
        this.priestName.text = priest;
    }

    public void PreFill() {
        this.self.alpha = 0f;

        // These highlight colours replace whatever colour Populate set.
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

            // On the last frame p can pass 1: an accum of 0.52 gives 1.04.
            this.self.alpha = p;

            yield return null;
        }
    }
}
