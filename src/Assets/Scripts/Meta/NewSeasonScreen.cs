/*
 * Builds and runs the between-seasons summary panel. Spawn loads the prefab, links the Game, fills
 * every section in Populate and starts the fade-in. The continue button is wired only after that
 * fade completes, and pressing it fades the panel out and destroys it. DoRoutine waits on the
 * spawned instance, so a caller can yield on it until the player dismisses the screen.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class NewSeasonScreen : MonoBehaviour {

    public CanvasGroup selfCG;
    public Text seasonLabel;

    public GameObject allGoodParent;
    public GameObject missionParent;
    public GameObject upkeepParent;
    public GameObject improveParent;
    public GameObject omenParent;
    public GameObject nextSeason;

    public Button continueBtn;
    public ScrollRect scroller;

    Game game;

    /// <summary>
    /// Lets a caller yield on the whole screen: it spawns the panel and then polls each frame until
    /// the instance becomes null, which in Unity is the case once TransitionNext has destroyed its
    /// GameObject.
    /// </summary>
    public static IEnumerator DoRoutine(RectTransform parent, Game game) {

        NewSeasonScreen screen = NewSeasonScreen.Spawn(parent, game);

        while (screen != null) { yield return null; }
    }

    /// <summary>
    /// The Game reference must be set before Populate runs, because every section reads from it.
    /// </summary>
    public static NewSeasonScreen Spawn(RectTransform parent, Game game) {
        GameObject prefab = Resources.Load<GameObject>("UI/NewSeasonScreen");
        GameObject go = GameObject.Instantiate(prefab, parent);

        NewSeasonScreen res = go.GetComponent<NewSeasonScreen>();
        res.game = game;
        res.Populate();

        res.StartCoroutine(res.Show());
        return res;
    }

    /// <summary>
    /// Adds 40 units of height to the top panel on the device check, so the bar clears the screen's
    /// top edge.
    /// </summary>
    private void Awake() {
        if (Game.OnIphoneX()) {
            RectTransform panel = this.transform.Find("TopPanel").GetComponent<RectTransform>();
            Vector2 size = panel.sizeDelta;
            size.y = size.y + 40f;

            panel.sizeDelta = size;
        }
    }

    /// <summary>
    /// Fades the CanvasGroup from 0 to 1 over 0.66 seconds with an ease-out curve.
    /// </summary>
    private IEnumerator Show() {

        this.selfCG.alpha = 0f;
        
        float accum = 0;
        float dur = 0.66f;
        while (accum < dur) {
            accum += Time.deltaTime;

            this.selfCG.alpha = LeanTween.easeOutQuad(0, 1, accum / dur);
            yield return null;
        }

        // Adding the listener only after the fade means taps made while the panel is still
        // appearing do nothing.
        this.continueBtn.onClick.AddListener(this.OnAdvance);
    }

    private void Populate() {

        // The season is stored zero-based, so season 0 is shown as "Season 1".
        this.seasonLabel.text = "Season " + (game.time.season + 1);

        // Counts the sections that get shown. allGoodParent is shown only when the count stays at
        // zero, and the next-season block also adds to it.
        int count = 0;

        missionParent.gameObject.SetActive(false);
        improveParent.SetActive(false);

        // Upkeep
        {
            // A non-null result means a new family member joined, so the upkeep section is filled
            // and shown. A null result hides that section.
            var newMember = this.game.family.TryIncreaseUpkeep();

            if (newMember != null) {
                this.PopulateUpkeep();
                upkeepParent.SetActive(true);

                ++count;
            }
            else {
                upkeepParent.SetActive(false);
            }
        }

        omenParent.SetActive(false);
        
        {
            Text t = nextSeason.transform.Find("Title").GetComponent<Text>();
            t.text = "Next Season: " + game.time.GetSeasonType();
            ++count;
        }

        this.allGoodParent.SetActive(count == 0);

        // Runs after the sections have been toggled, because the content size depends on which
        // sections are active.
        this.HandleAnchoring();
    }

    /// <summary>
    /// Shows the quest's completion text in the mission section's label.
    /// </summary>
    private void PopulateMission(QuestNodes.QuestNode qNode) {

        Text reason = missionParent.transform.Find("Label").GetComponent<Text>();
        reason.text = qNode.questCompleted;
    }

    /// <summary>
    /// Shows the join message of the last family member and the upkeep before and after that
    /// member. The "before" value is derived: if ComputeUpkeep gives 12 and the member costs 3, the
    /// panel shows 9 then 12.
    /// </summary>
    private void PopulateUpkeep() {
        GARROTIX.Family garrotixFamily = this.game.family;
        Text reason = upkeepParent.transform.Find("Text").GetComponent<Text>();

        Text before = upkeepParent.transform.Find("Raise/Initial/Value").GetComponent<Text>();
        Text after = upkeepParent.transform.Find("Raise/New/Value").GetComponent<Text>();

        int newUpkeep = garrotixFamily.ComputeUpkeep();
        GARROTIX.FamilyMember lastMember = garrotixFamily.lastMember;

        reason.text = this.game.strings.GetString(lastMember.joinMessageID);

        before.text = string.Empty + (newUpkeep - lastMember.cost);
        after.text = string.Empty + newUpkeep;
    }

    /// <summary>
    /// Lists how many people of each profession join, coloured by wealth tier.
    /// </summary>
    private void PopulateImprove(GameDeckDefinition gdd) {

        // Reason
        Text reason = improveParent.transform.Find("Reason").GetComponent<Text>();

        // Joins
        RectTransform joins = improveParent.transform.Find("Joins").GetComponent<RectTransform>();

        GameObject protoGo = joins.transform.Find("Member").gameObject;

        // Setup
        reason.text = gdd.unlockMessage;

        int memberCount = 0;

        foreach (var kvp in gdd.wealthTiers) {
            List<GameDeckDefinition.DemographicEntry> entries = kvp.Value;

            for (int i = 0; i < entries.Count; i++) {
                int count;

                GameDeckDefinition.DemographicEntry e = entries[i];
                count = e.maleCount + entries[i].femaleCount;

                if (count > 0) {
                    GameObject go = null;

                    // The first listed entry reuses the prototype "Member" object, and each later
                    // entry is a clone of it under Joins. If no entry has a nonzero count, the
                    // prototype keeps its prefab text.
                    if (memberCount == 0) {
                        go = protoGo;
                    }
                    else {
                        go = GameObject.Instantiate(protoGo, joins);
                    }

                    Text txt = go.GetComponent<Text>();

                    string richText = count + " " + entries[i].profession;
                    txt.text = IPerson.GetColoredByWealth(richText, kvp.Key);
                    memberCount++;
                }
                else {
                    // Entries with a zero count are skipped and only produce a warning, so they
                    // never take up a row.
                    Debug.LogWarning("[NewSeasonScreen] Profession " + entries[i].profession + " has 0 count in deck " + gdd.name);
                }
            }
        }

    }

    /// <summary>
    /// Shows the omen section only when the settlement has a bad omen, naming its virtue and sin in
    /// coloured rich text. Otherwise the section is hidden.
    /// </summary>
    private void PopulateBadOmen() {

        // Reason
        Text reason = omenParent.transform.Find("Label").GetComponent<Text>();
        Image catImage = omenParent.transform.Find("Category").GetComponent<Image>();
        Image fillImage = omenParent.transform.Find("Category/Fill").GetComponent<Image>();

        DeadlySinCategory badOmen = game.settlement.badOmen;

        if (badOmen != null) {
            omenParent.SetActive(true);

            string richText = "People will lose the balance between ";
            richText += "<color=#00B283>" + badOmen.heavenlyVirtue + "</color>";
            richText += " and ";
            richText += "<color=#00B283>" + badOmen.deadlySin + "</color>";
            richText += ".";

            reason.text = richText;
        }
        else {
            omenParent.SetActive(false);
        }
    }

    /// <summary>
    /// If the content is taller than the viewport, the pivot is set to the top so the list starts
    /// at its first item. Otherwise the pivot is centred so short content sits in the middle. A
    /// layout rebuild is then forced so the change applies in the same frame.
    /// </summary>
    private void HandleAnchoring() {
        Vector2 contentSize = scroller.content.sizeDelta;

        if (contentSize.y > scroller.viewport.sizeDelta.y) {
            scroller.content.pivot = new Vector2(0.5f, 1f);
        }
        else {
            scroller.content.pivot = new Vector2(0.5f, 0.5f);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(scroller.GetComponent<RectTransform>());
    }

    private void OnAdvance() {
        StartCoroutine(this.TransitionNext());
    }

    /// <summary>
    /// Fades alpha from 1 to 0 over 0.66 seconds and then destroys the screen. That destruction is
    /// what ends the waiting loop in DoRoutine.
    /// </summary>
    private IEnumerator TransitionNext() {
        float accum = 0;
        float dur = 0.66f;
        while (accum < dur) {
            accum += Time.deltaTime;

            this.selfCG.alpha = 1 - LeanTween.easeInQuad(0, 1, accum / dur);
            yield return null;
        }

        GameObject.Destroy(this.gameObject);
    }
}
