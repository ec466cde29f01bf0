/*
 * Shows one whisper entry in the tavern and lets the player spend chloroform to preempt the deed
 * it describes. Initialize must set the owning TavernView before Populate, AutoSize or the button
 * handlers run, since each reads the parent's game or purse. The action row appears only once the
 * Chloroform tutorial step has been played. The flow goes from take action to a confirm question,
 * then either cancels back or preempts, which spends one chloroform and reports the stored index
 * to the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TavernWhisperView : MonoBehaviour
{
    public RectTransform self;
    public RectTransform whisperParent;
    public Text whisper;
    public GameObject takeActionParent;
    public GameObject questionParent;
    public Button startPreemptionBtn;

    private TavernView parent;
    public int index { get; protected set; }

    public void Initialize(TavernView parent)
    {
        this.parent = parent;
    }

    public void Populate(string whisper, int index)
    {
        this.index = index;
        this.whisper.text = whisper;

        bool choicesHaveBeenMade = this.parent.game.tutorials.IsPlayed(GARROTIX.Tutorials.Step.Chloroform);
        if (!choicesHaveBeenMade)
        {
            this.takeActionParent.SetActive(false);
            this.questionParent.SetActive(false);
        }
        else
        {
            this.takeActionParent.SetActive(true);
            this.questionParent.SetActive(false);

            // With no chloroform the action button is shown but not interactable.
            this.startPreemptionBtn.interactable = (this.parent.purse.chloroform > 0);
        }
    }

    public void AutoSize()
    {
        Vector2 parentSize = this.whisperParent.sizeDelta;
        // The text box height is the text's preferred height plus 10, and the whole entry adds 25
        // without the action row or 150 with it; e.g. text 40 high gives 50, then 75 or 200.
        parentSize.y = this.whisper.preferredHeight + 10;
        this.whisperParent.sizeDelta = parentSize;

        bool choicesHaveBeenMade = this.parent.game.tutorials.IsPlayed(GARROTIX.Tutorials.Step.Chloroform);
        if (!choicesHaveBeenMade)
        {
            Vector2 selfSize = this.self.sizeDelta;
            selfSize.y = parentSize.y + 25;
            this.self.sizeDelta = selfSize;
        }
        else
        {
            Vector2 selfSize = this.self.sizeDelta;
            selfSize.y = parentSize.y + 150;
            this.self.sizeDelta = selfSize;
        }
    }

    public void OnInitPreemption()
    {
        Game.Get().sounds.PlayButtonTap();

        bool choicesHaveBeenMade = this.parent.game.tutorials.IsPlayed(GARROTIX.Tutorials.Step.Chloroform);
        if (!choicesHaveBeenMade)
        {
            this.takeActionParent.SetActive(false);
            this.questionParent.SetActive(false);
        }
        else
        {
            if (this.parent.purse.chloroform == 0)
                return;

            this.takeActionParent.SetActive(false);
            this.questionParent.SetActive(true);
        }
    }

    public void OnCancelPreemption()
    {
        Game.Get().sounds.PlayButtonTap();
        this.takeActionParent.SetActive(true);
        this.questionParent.SetActive(false);
    }

    public void OnPreemptDeed()
    {
        Game.Get().sounds.PlayMagicPotion();

        if (this.parent.purse.chloroform <= 0)
            return;

        this.parent.purse.DeltaChloroform(-1);
        this.parent.OnDeedPreempted(this.index);
    }
}
