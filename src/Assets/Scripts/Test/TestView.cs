/*
 * Initialize turns a hidden entry template into one button per special graph and per story of
 * every deck, and stores the runner that those buttons call. Clicking an entry hides the
 * not-playing panel, shows the content area and starts the run. The runner reports back through
 * ShowVariables and DoLog, and the punish and forgive buttons forward the decision to it, so
 * Initialize must run before any of these.
 */
using LORNEREX;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// The test scene: pick a special or a story of any deck, play its cards and watch its variables.
public class TestView : MonoBehaviour
{
    public GameObject contentParent;
    public TestCardView card;
    public Text variables;
    public Text log;

    [Space(10)]
    public GameObject notPlayingParent;
    public Text notPlayingLabel;
    public RectTransform entryContainer;
    public GameObject entryPrefab;

    private TestRunner runner;

    public void Initialize(TestData data, TestRunner runner)
    {
        this.runner = runner;
        // The template sits in the scene itself, so it is hidden and only its clones appear.
        entryPrefab.SetActive(false);

        foreach (GameDeckDefinition deck in data.decks.Values)
        {
            foreach (GARROTIX.CardGraph special in deck.special)
            {
                GARROTIX.CardGraph graph = special;
                // The label carries the deck prefix, but the object is named with the bare graph
                // name, which is the name Program.Find matches.
                AddEntry(deck.name + ": " + graph.name, graph.name, () => runner.RunSpecial(graph));
            }

            foreach (Story story in deck.stories)
            {
                Story s = story;
                AddEntry(deck.name + ": " + s.name, s.name, () => runner.RunStory(s));
            }
        }

        contentParent.SetActive(false);
        SetNotPlayingEnabledStatus(true, "Pick a card to play");
        ShowVariables(null);
    }

    void AddEntry(string label, string name, UnityEngine.Events.UnityAction run)
    {
        GameObject go = Instantiate(entryPrefab, entryContainer);
        go.name = name;
        go.SetActive(true);
        go.GetComponentInChildren<Text>().text = label;
        // The panels are switched before run() so that whatever the run shows lands in a visible
        // content area.
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetNotPlayingEnabledStatus(false, string.Empty);
            contentParent.SetActive(true);
            run();
        });
    }

    public void SetNotPlayingEnabledStatus(bool enabled, string message)
    {
        notPlayingParent.SetActive(enabled);
        notPlayingLabel.text = message;
    }

    public void ShowVariables(EvalEngine engine)
    {
        if (engine == null)
        {
            variables.text = string.Empty;
            return;
        }

        string text = string.Empty;
        // The cache is read as an array of objects with "name" and "value". Each becomes a line
        // such as "gold = 12".
        JSONArray cache = engine.GetJSONCache().AsArray;
        for (int i = 0; i < cache.Count; i++)
        {
            text += (string)cache[i]["name"] + " = " + cache[i]["value"].AsFloat + "\n";
        }
        variables.text = text;
    }

    public void DoLog(string message)
    {
        Debug.Log("[TestView] " + message);
        // New messages go on top, so the log reads newest first.
        log.text = message + "\n" + log.text;
    }

    public void OnPunish()
    {
        // Punish passes false and forgive passes true to OnDecisionTaken.
        runner.OnDecisionTaken(false);
    }

    public void OnForgive()
    {
        runner.OnDecisionTaken(true);
    }
}
