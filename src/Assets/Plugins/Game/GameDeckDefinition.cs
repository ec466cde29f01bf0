/*
 * Builds one playable deck from a CSV row and the resource folders named after the deck, then
 * turns that definition into people, sin cards and save data. LoadCSV reads the row and fills
 * wealthTiers through LoadProfessions. Along the way, single-name entries in a non-selector deck
 * are loaded as special or story cards. CreatePeople and ComputePeopleCount both walk wealthTiers,
 * while LoadSins sorts the deck's sin rows into singular sins and groups that CreateSingularSins
 * later turns into cards. The same object also serves as the deck's achievement, which is unlocked
 * when ShouldDisplay holds.
 */
using SOLDANO.Cards;
using UnityEngine;
using System.Collections.Generic;
using System;
using LORNEREX;

public class GameDeckDefinition : GARROTIX.IAchievable
{
    public GameDeckDefinition()
    {
        people = new List<PersonData>();
        special = new List<GARROTIX.CardGraph>();
        stories = new List<Story>();
        singularSins = new List<GARROTIX.SinData>();
        groupSins = new List<GARROTIX.SinGroupData>();
        sinStreams = new List<GARROTIX.SinStreamData>();
        // Keyed by wealth tier; LoadProfessions stores a list for every tier it is called with,
        // even an empty one, so later loops can read each loaded tier without a missing-key check.
        wealthTiers = new Dictionary<IPerson.Wealth, List<GameDeckDefinition.DemographicEntry>>();
    }

    public string improvementName;
    public Dictionary<IPerson.Wealth, List<DemographicEntry>> wealthTiers;

    public List<PersonData> people;
    public List<GARROTIX.CardGraph> special;
    public List<Story> stories;
    public List<GARROTIX.SinData> singularSins;
    public List<GARROTIX.SinGroupData> groupSins;
    public List<GARROTIX.SinStreamData> sinStreams;

    public string name;
    public string progressViewName;
    public bool unlockTriggersPopup;
    public string unlockMessage;
    public string unlockModifiers;

    public bool isSelector;
    public bool isInUse;

    public Sprite icon { get; protected set; }
    public Sprite header { get; protected set; }

    /// <summary>
    /// One profession line of a tier: how many male and how many female people with that profession
    /// CreatePeople will make.
    /// </summary>
    public struct DemographicEntry
    {
        public string profession;
        public int maleCount;
        public int femaleCount;
    }

    public void LoadCSV(SOLDANO.CSVData data)
    {
        name = data["Deck"];
        improvementName = data["ImprovementName"];
        // Any non-empty cell counts as true. This must be set before the tier loop below, because
        // LoadProfessions reads isSelector to decide how a lone profession name is treated.
        isSelector = !string.IsNullOrEmpty(data["isSelector"]);

        // Casts 0 through 5 to wealth tiers and reads the CSV column named by each tier's
        // ToString, so the column headers must match those enum names.
        for (int i = 0; i < 6; i++)
        {
            IPerson.Wealth tier = (IPerson.Wealth)i;
            LoadProfessions(data[tier.ToString()], tier);
        }

        string icon = data["Icon"];
        this.icon = Resources.Load<Sprite>("Decks/Icons/" + icon);

        string header = data["banner"];
        this.header = Resources.Load<Sprite>("Decks/headers/" + header);

        this.progressViewName = data["ProgressName"];

        // A popup only happens when there is a message, which ShouldDisplay and so IsUnlocked
        // depend on.
        this.unlockTriggersPopup = !string.IsNullOrEmpty(data["UnlockMessage"]);
        this.unlockMessage = data["UnlockMessage"];
        this.unlockModifiers = data["UnlockModifiers"];

        // The tutorial deck is marked in use as soon as it loads; Reset also never clears it for
        // this deck.
        if (name == "Tutorial") {
            this.isInUse = true;
        }
    }

    /// <summary>
    /// Parses one tier cell into demographic entries and always replaces wealthTiers[tier], so
    /// calling it again for a tier drops the earlier list.
    /// </summary>
    public void LoadProfessions(string str, IPerson.Wealth tier)
    {
        /* Early out if we're empty. */
        List<DemographicEntry> entryList = new List<DemographicEntry>();
        if (string.IsNullOrEmpty(str)) {
            wealthTiers[tier] = entryList;
            return;
        }

        /* New line delineation goes first. */
        string[] lines = str.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            /* Now lets check out how many parameters we have. */
            string[] tokens = line.Split(
                new char[] { '(', ')' }, 
                System.StringSplitOptions.RemoveEmptyEntries);

            /* If we only have one entry, that means we either have a special selection or no selection. */
            if (tokens.Length == 1) {
                // In a selector deck a bare name such as "Farmer" becomes one male and one female;
                // otherwise it names a custom card and adds no people.
                if (isSelector) {
                    DemographicEntry entry = new DemographicEntry();
                    entry.profession = tokens[0];
                    entry.maleCount = 1; entry.femaleCount = 1;
                    entryList.Add(entry);
                } else {
                    LoadCustomProfession(tokens[0]);
                }
            } else if (tokens.Length != 2) {
                Debug.LogWarning("[GameDeckDefinition] Incorrect token count: " + tokens.Length);
            } else
            {
                // For "Farmer(3/2)" the tokens are "Farmer" and "3/2", which split into "3" and
                // "2", giving maleCount 3 and femaleCount 2.
                string[] countTokens = tokens[1].Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (countTokens.Length != 2) {
                    Debug.LogWarning("[GameDeckDefinition] Incorrect profession count tokens: " + countTokens.Length);
                } else {
                    DemographicEntry entry = new DemographicEntry();
                    entry.profession = tokens[0];
                    // int.Parse throws on a non-numeric count, and nothing here catches it.
                    entry.maleCount = int.Parse(countTokens[0]);
                    entry.femaleCount = int.Parse(countTokens[1]);
                    entryList.Add(entry);
                }
            }
        }

        wealthTiers[tier] = entryList;
    }

    /// <summary>
    /// Reads the TextAsset at "Decks/" plus the deck name, which needs name already set by LoadCSV
    /// or FromJSON. Each row becomes a SinData that is tagged with this deck, registered in the
    /// game-wide sin list and sorted locally.
    /// </summary>
    public void LoadSins()
    {
        var resource = Resources.Load<TextAsset>("Decks/" + name);
        if (resource == null) {
            Debug.LogWarning("[GameDeckDefinition] Deck " + name + " has no  sin data.");
            return;
        }

        GARROTIX.DeadlySins sins = Game.Get().sins;

        SOLDANO.CSVReader reader = new SOLDANO.CSVReader(resource.bytes);
        for (int c = 0; c < reader.data.Count; c++) {
            SOLDANO.CSVData row = reader.data[c];
            GARROTIX.SinData data = GARROTIX.SinData.FromCSV(row, sins);
            data.deck = name;
            sins.allSins.Add(data);

            AddSingularSin(data);
        }
    }

    /// <summary>
    /// Looks first under the deck's Special folder, then under Stories. A match is tagged with this
    /// deck as owner and kept for Reset; the first match wins.
    /// </summary>
    private void LoadCustomProfession(string customProfession)
    {
        string specialPath = "Situations/" + name + "/";

        var specialCard = Resources.Load<GARROTIX.CardGraph>(specialPath + "Special/" + customProfession);
        if (specialCard != null) {
            specialCard.SetOwnerDeck(name);
            special.Add(specialCard);
            return;
        }

        var storyCard = Resources.Load<Story>(specialPath + "Stories/"+customProfession);
        if (storyCard != null) {
            storyCard.SetOwnerDeck(name);
            stories.Add(storyCard);
            return;
        }

        Debug.LogWarning("[GameDeckDefinition] Deck " + name + " cannot find custom card: " + customProfession);
    }

    /// <summary>
    /// Rebuilds the people list from wealthTiers, numbering people from 0 across the whole deck.
    /// Within each entry, males come before females; tiers follow the dictionary's enumeration
    /// order, so ids depend on that order.
    /// </summary>
    public void CreatePeople(NameManager names)
    {
        /* Reset this in case... whatever. */
        people = new List<PersonData>();

        int personId = 0;

        /* Loop over the tiers of wealth. Create a set number of professions inside that
         * wealth tier. Each profession can have differing amounts of male and female
         * figures. */
        foreach (var pair in wealthTiers) {
            IPerson.Wealth wealth = pair.Key;
            List<DemographicEntry> entries = pair.Value;

            for (int i = 0; i < entries.Count; i++) {
                /* Make the male people. */
                for (int k = 0; k < entries[i].maleCount; k++) {
                    PersonData person = new PersonData(personId);
                    personId++;
                    person.deck = name;
                    person.wealth = wealth;
                    person.gender = IPerson.Gender.Male;
                    person.firstName = names.GetFirstName(person.gender);
                    person.familyName = names.GetFamilyName();
                    person.profession = entries[i].profession;
                    people.Add(person);
                }
                
                /* Make the female people. */
                for (int k = 0; k < entries[i].femaleCount; k++) {
                    PersonData person = new PersonData(personId);
                    personId++;
                    person.deck = name;
                    person.wealth = wealth;
                    person.gender = IPerson.Gender.Female;
                    person.firstName = names.GetFirstName(person.gender);
                    person.familyName = names.GetFamilyName();
                    person.profession = entries[i].profession;
                    people.Add(person);
                }
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive match against every tier's entries, including selector entries.
    /// </summary>
    public bool HasProfession(string profession)
    {
        foreach (var pair in wealthTiers) {
            List<DemographicEntry> entries = pair.Value;
            for (int i = 0; i < entries.Count; i++) {
                if (entries[i].profession == profession) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sins with a group id are gathered into one SinGroupData per id, created on first sight. Sins
    /// without one stay singular, so each SinData ends up in exactly one of the two lists.
    /// </summary>
    private void AddSingularSin(GARROTIX.SinData data)
    {
        /* Check if it belongs to a sin group. */
        if (!string.IsNullOrEmpty(data.group)) {
            GARROTIX.SinGroupData group = groupSins.Find(x => x.id == data.group);
            if (group != null) {
                group.sins.Add(data); 
            } else {
                GARROTIX.SinGroupData newGroup = new GARROTIX.SinGroupData(data.group);
                newGroup.sins.Add(data);
                groupSins.Add(newGroup);
            }
        } else {
            singularSins.Add(data);
        }
    }

    /// <summary>
    /// Singular sin cards come first, then one card per group.
    /// </summary>
    public List<IGameCard> CreateSingularSins(Game game)
    {
        var results = new List<IGameCard>();
        for (int i = 0; i < singularSins.Count; i++) {
            var result = new GARROTIX.Sin(game, singularSins[i]);
            results.Add(result);
        }
        for (int i = 0; i < groupSins.Count; i++) {
            var result = new GARROTIX.SinGroup(game, groupSins[i]);
            results.Add(result);
        }
        return results;
    }

    /// <summary>
    /// Sums the same counts CreatePeople uses, so it equals people.Count after CreatePeople runs on
    /// the same wealthTiers. For entries 3/2 and 1/1 the result is 7.
    /// </summary>
    public int ComputePeopleCount()
    {
        int count = 0;

        foreach (var pair in wealthTiers) {
            List<DemographicEntry> entries = pair.Value;

            for (int i = 0; i < entries.Count; i++) {
                count += entries[i].maleCount;
                count += entries[i].femaleCount;
            }
        }

        return count;
    }

    /// <summary>
    /// True only for a deck in use that is not a selector and has an unlock message.
    /// </summary>
    public bool ShouldDisplay()
    {
        if (!this.isInUse) {
            return false;
        }

        if (this.isSelector) {
            return false;
        }

        if (!this.unlockTriggersPopup) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each line names a function with one argument, e.g. "Skin(gold)" or "DeedPool 20". Splitting
    /// on parentheses and spaces gives the name and the argument, and any further tokens are
    /// ignored.
    /// </summary>
    public void ApplyUnlockModifiers(Game game)
    {
        if (string.IsNullOrEmpty(unlockModifiers)) {
            return;
        }

        string[] lines = unlockModifiers.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string line in lines) {
            string[] tokens = line.Split(new char[] { '(', ')', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length < 2) {
                Debug.LogWarning("[GameDeckDefinition] Broken line: " + line);
                continue;
            }

            if (tokens[0] == "Skin") {
                game.skins.SetSkin(tokens[1], true);
            } else if (tokens[0] == "Difficulty") {
                GARROTIX.BonusManager.Difficulty difficulty = GARROTIX.BonusManager.GetDifficultyByString(tokens[1]);
                game.bonuses.SetDifficulty(difficulty);
            } else if (tokens[0] == "DeedPool") {
                int amount = 15;
                if (int.TryParse(tokens[1], out amount) == false) {
                    Debug.LogWarning("[GameDeckDefinition] Incorrect parameter " + tokens[1] + " for DeedPool modifier.");
                    continue;
                }
                // Reached only when the argument parsed as an integer; otherwise the line is
                // skipped after a warning.
                game.decks.confessions.Replenish(amount);
            } else {
                Debug.LogWarning("[GameDeckDefinition] Unhandled function: " + tokens[0]);
            }
        }
    }

    /// <summary>
    /// A deck needs a loaded header sprite, and the deck named "Hamlet" is excluded by name.
    /// </summary>
    public bool IsGrowthDeck()
    {
        if (header == null) {
            return false;
        }
        if (name == "Hamlet") {
            return false;
        }
        return true;
    }

    public void Reset(bool hardReset)
    {
        // A hard reset takes every deck except the tutorial out of use and makes its achievement
        // unseen again. Owned stories and special cards are reset in both modes.
        if (hardReset && name != "Tutorial") {
            isInUse = false;
            achievementSeen = false;
        }
        for (int i = 0; i < stories.Count; i++) {
            stories[i].Reset(hardReset);
        }
        for (int i = 0; i < special.Count; i++) {
            special[i].Reset();
        }
    }

    /** 
     * J S O N   B L O C K 
     */
    public SimpleJSON.JSONNode ToJSON()
    {
        SimpleJSON.JSONClass root = new SimpleJSON.JSONClass();
        root["name"] = name;
        root["isInUse"].AsBool = isInUse;
        root["achievementSeen"].AsBool = achievementSeen;
        SimpleJSON.JSONArray people = new SimpleJSON.JSONArray();
        for (int i = 0; i < this.people.Count; i++) {
            people.Add(this.people[i].ToJSON());
        }
        root["people"] = people;
        return root;
    }

    /// <summary>
    /// Overwrites name and replaces the whole people list with the saved people. Each person is
    /// built with id -1 before its own JSON is read.
    /// </summary>
    public void FromJSON(SimpleJSON.JSONNode root)
    {
        name = root["name"];
        isInUse = root["isInUse"].AsBool;
        achievementSeen = root["achievementSeen"].AsBool;
        people = new List<PersonData>();
        var peopleNode = root["people"].AsArray;
        for (int i = 0; i < peopleNode.Count; i++) {
            var person = new PersonData(-1);
            person.FromJSON(peopleNode[i]);
            people.Add(person);
        }
    }

    /** 
     * I A C H I E V A B L E   B L O C K 
     */
    private bool achievementSeen;

    public string GetTitle()
    {
        return improvementName;
    }

    public string GetDescription()
    {
        return unlockMessage;
    }

    public Sprite GetIcon()
    {
        return this.icon;
    }

    /// <summary>
    /// This achievement carries no reward text.
    /// </summary>
    public string GetReward()
    {
        return null;
    }

    public bool IsUnlocked()
    {
        return ShouldDisplay();
    }

    public bool IsUnseen()
    {
        return !achievementSeen;
    }

    public void SetSeen()
    {
        achievementSeen = true;
    }
}
