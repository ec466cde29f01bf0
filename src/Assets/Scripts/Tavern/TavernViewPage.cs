/*
 * Fills one scroller page of the tavern view. Initialize titles it by page index. SetFromCategory
 * fills the texts, the sin and virtue initials with their Hint children, and places the slider
 * knob from the category value. SetTavernEvent replaces only the body text. Title and the initials
 * are null-checked, while content, currentValue and sliderKnob are used unconditionally.
 */
using UnityEngine;
using UnityEngine.UI;

public class TavernViewPage : SOLDANO.IPageScrollerPage
{
    public Text title;
    public Text content;
    public Image categoryThumb;
    public Image categoryFill;
    public Text sinInitial;
    public RectTransform sliderKnob;
    public Text currentValue;
    public Text virtueInitial;

    public override void Initialize(int pageIdx)
    {
        if (this.title != null)
            if (pageIdx > -1)
                this.title.text = "Fact #" + (pageIdx + 1);
            else
                this.title.text = "Nothing unusual";
    }

    public void SetFromCategory(DeadlySinCategory category)
    {
        if (this.title != null)
            this.title.text = category.balanceName;

        this.content.text = category.GetTavernEvent();

        if (this.sinInitial != null)
        {
            this.sinInitial.text = category.GetSinInitial().ToUpper();
            Text hint = this.sinInitial.transform.Find("Hint").GetComponent<Text>();
            hint.text = category.deadlySin;
        }

        if (this.virtueInitial != null)
        {
            this.virtueInitial.text = category.GetVirtueInitial().ToUpper();
            Text hint = this.virtueInitial.transform.Find("Hint").GetComponent<Text>();
            hint.text = category.heavenlyVirtue;
        }

        this.currentValue.text = category.value + string.Empty;
        float min = 0;
        float max = 100;
        // The value is normalized over 0..100 and the knob is moved right from the parent's
        // position by t times half the parent's sizeDelta width; e.g. value 50 gives t = 0.5 and
        // an offset of a quarter of that width.
        float t = (category.value - min) / (max - min);
        
        RectTransform parent = this.sliderKnob.transform.parent.GetComponent<RectTransform>();
        var pos = parent.position;
        pos.x += (parent.sizeDelta.x / 2) * t;
        this.sliderKnob.transform.position = pos;
    }

    public void SetTavernEvent(string tavernEvent)
    {
        this.content.text = tavernEvent;
    }
}
