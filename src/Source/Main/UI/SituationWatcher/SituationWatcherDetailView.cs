/*
 * Debug panel that shows one situation: the person, the sin text, and the stat changes that
 * punishing or forgiving would cause. Initialize must come before ShowDrawBucket, which passes the
 * stored snapshot on to the bucket view given there. Random, Challenge and Character situations
 * show their sin through SetSin; Scripted and Story ones get only a notice.
 */
using UnityEngine;
using UnityEngine.UI;
using GARROTIX;

public class SituationWatcherDetailView : MonoBehaviour
{
    public Image portrait;
    public Text fullName;
    public Text profession;
    [Space(20)]
    public Text description;
    [Space(20)]
    public GameObject leftModParent;
    public Text leftAnswer;
    /// <summary>
    /// Each side has eight slots, seven sin categories and then gold, filled by SetSin in that
    /// order.
    /// </summary>
    public Text[] leftDeltas;
    [Space(20)]
    public GameObject rightModParent;
    public Text rightAnswer;
    public Text[] rightDeltas;
    [Space(20)]
    public InputField formInput;

    private SituationWatcherBucketView bucketView;

    /// <summary>
    /// Set by Populate. It is null until then, which makes ShowDrawBucket do nothing.
    /// </summary>
    private ISituation situation;
    private BucketSnapshot snapshot;

    public void Initialize(SituationWatcherBucketView bucketView)
    {
        this.bucketView = bucketView;
    }

    public void Populate(ISituation situation, BucketSnapshot snapshot)
    {
        this.situation = situation;
        this.snapshot = snapshot;

        ConfessionarySkin skin = Game.Get().confessionary.skin;
        Transform leftModIcons = leftModParent.transform.Find("Modifiers");
        // Fills at most seven icon children, using the same index i as the category delta slots.
        for(int i = 0; i < leftModIcons.childCount && i < 7; ++i)
        {
            Image icon = leftModIcons.GetChild(i).GetComponent<Image>();
            icon.sprite = skin.deadlySins[i];
        }

        Transform rightModIcons = rightModParent.transform.Find("Modifiers");
        for (int i = 0; i < rightModIcons.childCount && i < 7; ++i)
        {
            Image icon = rightModIcons.GetChild(i).GetComponent<Image>();
            icon.sprite = skin.deadlySins[i];
        }

        IPerson person = situation.GetPerson();
        portrait.sprite = person.GetPortrait();
        fullName.text = person.GetFullName();
        profession.text = person.GetProfessionColored();

        // Types not listed here leave the description and panels as the previous Populate set
        // them.
        switch(situation.type)
        {
            case ISituation.Type.Random:
                {
                    RandomSituation s = situation as RandomSituation;
                    Sin sin = s.GetSin();
                    SetSin(sin);
                    break;
                }
            case ISituation.Type.Scripted:
                {
                    description.text = "Scripted Situations tracking is not implemented.\n";
                    description.text += "We're sorry, but you'll have to remember what seemed off and made you report this one.";
                    leftModParent.SetActive(false);
                    rightModParent.SetActive(false);
                    break;
                }
            case ISituation.Type.Story:
                {
                    description.text = "Story Situations tracking is not implemented.\n";
                    description.text += "We're sorry, but you'll have to remember what seemed off and made you report this one.";
                    leftModParent.SetActive(false);
                    rightModParent.SetActive(false);
                    break;
                }
            case ISituation.Type.Challenge:
                {
                    ChallengeSituation s = situation as ChallengeSituation;
                    // The deed is cast with as, so a deed that is not a Sin reaches SetSin as null
                    // and shows the error text.
                    Sin sin = s.deed as Sin;
                    SetSin(sin);
                    break;
                }
            case ISituation.Type.Character:
                {
                    CharacterSituation s = situation as CharacterSituation;
                    SetSin(s.deed);
                    break;
                }
        }

        // Clears the report input for each newly shown situation.
        formInput.text = string.Empty;
    }

    private void SetSin(Sin sin)
    {
        // A null sin hides both panels, so the delta texts keep whatever an earlier call wrote.
        if(sin == null)
        {
            leftModParent.SetActive(false);
            rightModParent.SetActive(false);
            description.text = "An error occured when trying to fetch sin information.";
            return;
        }

        description.text = "\"" + sin.data.text + "\"";

        // Category deltas are scaled by this factor and rounded with Mathf.RoundToInt; gold deltas
        // are not. For example, onPunish 2 with factor 1.6 gives 3.2, shown as +3.
        float diffFactor = Game.Get().bonuses.GetDifficultyFactor();

        leftModParent.SetActive(true);
        leftAnswer.text = sin.data.punishMessage;
        for (int i = 0; i < 8; i++)
        {
            int delta = 0;
            if (i < 7)
            {
                var mod = sin.data.modifiers[i];
                delta = Mathf.RoundToInt(mod.onPunish * diffFactor);
            }
            else
            {
                delta = sin.data.punishGoldMod;
            }

            // Positive values get an explicit plus, negative values already carry their minus sign
            // when converted, and zero is left blank.
            if (delta > 0)
            {
                leftDeltas[i].text = "+" + delta;
            }
            else if (delta < 0)
            {
                leftDeltas[i].text = string.Empty + delta;
            }
            else
            {
                leftDeltas[i].text = string.Empty;
            }
        }

        rightModParent.SetActive(true);
        rightAnswer.text = sin.data.forgiveMessage;
        // Same layout as the punish side, using onForgive and forgiveGoldMod.
        for (int i = 0; i < 8; i++)
        {
            int delta = 0;
            if (i < 7)
            {
                var mod = sin.data.modifiers[i];
                delta = Mathf.RoundToInt(mod.onForgive * diffFactor);
            }
            else
            {
                delta = sin.data.forgiveGoldMod;
            }

            if (delta > 0)
            {
                rightDeltas[i].text = "+" + delta;
            }
            else if (delta < 0)
            {
                rightDeltas[i].text = string.Empty + delta;
            }
            else
            {
                rightDeltas[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Opens the bucket view with the snapshot passed to the last Populate.
    /// </summary>
    public void ShowDrawBucket()
    {
        if (situation == null)
        {
            return;
        }
        bucketView.Show(snapshot);
    }
}
