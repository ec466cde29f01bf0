/*
 * Records the run of priest lives, one Entry per life, and saves them to and loads them from JSON.
 * CreateEntry builds a new entry with a random name from priestNames, an ordinal number for that
 * name and a start season that follows the previous entry. It does not add the entry to entries;
 * that is left to the caller. The static constructor fills priestNames before any instance is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using SOLDANO;
using System.Linq;
using GARROTIX;

public class GameHistory
{
    public List<Entry> entries { get; protected set; }

    public GameHistory()
    {
        entries = new List<Entry>();
    }

    static GameHistory()
    {
        List<string> names = new List<string>();
        names.Add("Andrew");
        names.Add("David");
        names.Add("Jeremiah");
        names.Add("Daniel");
        names.Add("Ezekiel");
        names.Add("Matthew");
        names.Add("Abraham");
        names.Add("Peter");
        names.Add("Patrick");
        names.Add("Benedict");

        priestNames = names;
    }

    public Entry CreateEntry()
    {
        // The upper bound of Random.Range for ints is exclusive, so any index in the list can be
        // picked.
        int randIndex = Random.Range(0, priestNames.Count);
        string name = priestNames[randIndex];

        Entry newEntry = new Entry();
        newEntry.name = name;
        newEntry.count = GetPriestNumberForName(newEntry.name);

        if (entries.Count == 0)
            newEntry.startSeason = 0;
        else
            newEntry.startSeason = entries[entries.Count - 1].endSeason + 1;
        // -1 marks a life that has not ended yet.
        newEntry.endSeason = -1;

        return newEntry;
    }

    private int GetPriestNumberForName(string name)
    {
        // Returns one more than the highest count already used for that name, or 1 if the name is
        // new. Existing counts 1 and 2 give 3.
        int highest = 1;
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].name == name && entries[i].count >= highest)
                highest = entries[i].count + 1;
        }
        return highest;
    }

    public string GetLastDeathComment()
    {
        // With no entries, returns a fixed message instead of looking up an ending.
        if (entries.Count == 0)
            return "Nobody died yet...";

        Entry lastEntry = entries.Last();
        string endID = lastEntry.endingID;
        GARROTIX.EndingManager endMan = Game.Get().endings;
        return endMan.GetEndingComment(endID);
    }

    public void Clear()
    {
        entries.Clear();
    }

    public JSONNode ToJSON()
    {
        JSONClass root = new JSONClass();

        JSONArray array = new JSONArray();
        for (int i = 0; i < entries.Count; i++)
            array.Add(entries[i].ToJSON());
        root["entries"] = array;

        return root;
    }
    public void FromJSON(JSONNode root)
    {
        // Entries are added after any already held; call Clear first to replace them.
        JSONArray array = root["entries"].AsArray;
        for (int i = 0; i < array.Count; i++)
        {
            Entry entry = new Entry();
            entry.FromJSON(array[i]);
            entries.Add(entry);
        }
    }

    #region Entry Class
    /// <summary>
    /// Represents a single priest life.
    /// </summary>
    public class Entry
    {
        public string displayName
        {
            get
            {
                string str = string.Empty;
                // The numeral is added only from the second priest of a name onward, made by
                // Roman.ToRoman from count.
                if (count > 1)
                {
                    str = "教父 " + name + " " + Roman.ToRoman(count);
                }
                else
                {
                    str = "教父 " + name;
                }
                
                return str;
            }
            private set { }
        }

        // Public members
        public string name;
        public int count;
        public int startSeason;
        public int endSeason;
        public string endingID;

        // ToJSON
        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();

            root["name"] = name;
            root["count"].AsInt = count;
            root["start"].AsInt = startSeason;
            root["end"].AsInt = endSeason;
            // A null endingID is left out of the JSON, and on load a missing value becomes
            // "Unknown".
            if (endingID != null)
                root["endingID"] = endingID;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            name = root["name"];
            count = root["count"].AsInt;
            startSeason = root["start"].AsInt;
            endSeason = root["end"].AsInt;
            endingID = root["endingID"];

            if (endingID == null)
                endingID = "Unknown";
        }
    }
    #endregion

    /// <summary>
    /// List of possible names for the protagonist.
    /// </summary>
    public static List<string> priestNames;
}
