/*
 * Drives one family member's thumbnail, with its silhouette, state-coloured aura, name, cost and
 * an allowance toggle. Flipping the toggle changes the member's allowance, updates the parent
 * FamilyView's upkeep total and may complete the family-view tutorial step. While a member has an
 * allowance, the toggle icon pulses in a looping coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class FamilyViewEntry : MonoBehaviour {

    public Image aura;
    public Image silhouette;
    public Text nameField;
    public Text costField;

    public Toggle toggle;

    public CanvasGroup toggleAlpha;

    private FamilyView parent;

    private GARROTIX.FamilyMember member;

    private Coroutine iconAnim;

    [Space(10)]
    public Color thumbStateNormal = new Color(0.1764706f, 0.6666667f, 0.37254903f);
    public Color thumbStateTense = new Color(1f, 0.81960785f, 0.07450981f);
    public Color thumbStateCritical = new Color(0.8784314f, 0.29411766f, 0.40784314f);
    public Color thumbStateDead = new Color(0.17254902f, 0.16078432f, 0.1882353f);

    /// <summary>
    /// Must be called before Set, which reads the silhouettes from the parent and reports changes
    /// back to it.
    /// </summary>
    public void Initialize(FamilyView parent) {
        this.parent = parent;
    }

    public void Set(GARROTIX.FamilyMember member) {
        this.member = member;
            
        // Neutral members share the male silhouette, and every other gender uses the female one.
        if (member.gender == IPerson.Gender.Male || member.gender == IPerson.Gender.Neutral) {
            this.silhouette.sprite = parent.maleSilhouette;
        }
        else {
            this.silhouette.sprite = parent.femaleSilhouette;
        }

        GARROTIX.FamilyMember.State state = member.lastState;

        // For any state not matched here, the aura keeps the colour it had before.
        if (state == GARROTIX.FamilyMember.State.Normal) aura.color = thumbStateNormal;
        else if (state == GARROTIX.FamilyMember.State.Tense) aura.color = thumbStateTense;
        else if (state == GARROTIX.FamilyMember.State.Critical) aura.color = thumbStateCritical;
        else if (state == GARROTIX.FamilyMember.State.Dead) aura.color = thumbStateDead;

        this.nameField.text = member.name;
        this.costField.text = "-" + member.cost;

        // Previous listeners are removed before RefreshAllowance sets isOn. Setting isOn fires
        // onValueChanged, so a listener left over from an earlier Set would flip an allowance.
        this.toggle.onValueChanged.RemoveAllListeners();

        this.RefreshAllowance();

        this.toggle.onValueChanged.AddListener((bool newValue) => {
            Game g = Game.Get();
            // The lambda flips the flag without using newValue and then rebuilds the toggle's
            // state from that flag.
            member.hasAllowance = !member.hasAllowance;

            g.sounds.PlayTransaction(member.hasAllowance);
            this.RefreshAllowance();
            this.parent.RefreshUpkeepValue();

            if (!g.tutorials.IsPlayed(GARROTIX.Tutorials.Step.FamilyView)) {
                g.tutorials.Complete(GARROTIX.Tutorials.Step.FamilyView);
                parent.tutorialHint.SetActive(false);
            }
        });

        // Dead members can't have their allowance changed.
        this.toggle.interactable = (state != GARROTIX.FamilyMember.State.Dead);
    }

    /// <summary>
    /// The toggle reads "on" when the member has no allowance. That state stays dimmed to 0.15
    /// alpha at normal scale, while the allowance state stays at full alpha and pulses.
    /// </summary>
    private void RefreshAllowance() {
        if (this.iconAnim != null) {
            StopCoroutine(this.iconAnim);
            this.iconAnim = null;
        }

        this.toggle.isOn = !member.hasAllowance;

        if (member.hasAllowance) {
            this.toggleAlpha.alpha = 1f;
            this.iconAnim = StartCoroutine(this.Animate());
        }
        else {
            this.toggle.transform.localScale = Vector3.one;
            this.toggleAlpha.alpha = 0.15f;
        }            
    }

    /// <summary>
    /// Each cycle shrinks the icon to 0.85 scale over 1.33 seconds and grows it back to 1 over 1.33
    /// seconds. It then starts itself again and stores the new handle, so RefreshAllowance can
    /// always stop the loop that is currently running.
    /// </summary>
    private IEnumerator Animate() {
        float accum = 0.0f;
        while (accum < 1.33f) {
            accum = Mathf.Min(accum + Time.deltaTime, 1.33f);
            float scale = LeanTween.easeOutCubic(1f, 0.85f, accum / 1.33f);
            toggle.transform.localScale = Vector3.one * scale;
            yield return null;
        }

        accum = 0.0f;
        while (accum < 1.33f) {
            accum = Mathf.Min(accum + Time.deltaTime, 1.33f);
            float scale = LeanTween.easeInCubic(0.85f, 1f, accum / 1.33f);
            toggle.transform.localScale = Vector3.one * scale;
            yield return null;
        }

        this.iconAnim = StartCoroutine(this.Animate());
    }
}
