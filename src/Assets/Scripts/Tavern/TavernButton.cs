/*
 * A Toggle that restyles its Fill and Knob child images when its state changes, and calls an
 * optional callback only on a switch to on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TavernButton : Toggle
{
    private Image fill;
    private Image knob;
    private bool wasOn;

    public UnityAction callback;

    /// <summary>
    /// Colors are written as 0–255 channel values and divided by 255 to get Unity's 0–1 range; e.g.
    /// 177 becomes about 0.694.
    /// </summary>
    private Color foreground = new Color(0, 177, 130, 255) / 255.0f;
    private Color background = new Color(60, 36, 20, 255) / 255.0f;

    protected override void Awake()
    {
        this.fill = transform.Find("Fill").GetComponent<Image>();
        this.knob = transform.Find("Knob").GetComponent<Image>();

        base.Awake();

        this.onValueChanged.AddListener(delegate { OnValueChanged(this); });
    }

    void OnValueChanged(Toggle change)
    {
        // Skips notifications whose value matches the last handled state; wasOn starts false, so
        // an off notification before any on is ignored.
        if (this.wasOn == change.isOn) return;

        if (change.isOn)
        {
            Color fillColor = this.fill.color;
            fillColor.a = 1.0f;
            this.fill.color = fillColor;

            this.knob.color = background;
        }
        else
        {
            Color fillColor = this.fill.color;
            fillColor.a = 0.0f;
            this.fill.color = fillColor;

            this.knob.color = foreground;
        }

        if (change.isOn)
            if (this.callback != null)
                this.callback();

        this.wasOn = change.isOn;
    }
}
