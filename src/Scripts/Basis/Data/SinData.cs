/*
 * Builds one sin definition from a CSV row: its texts, its deadly-sin category, constraints on
 * which person it fits, and per-category score modifiers for forgiving and punishing. FromCSV
 * reads the columns in sequence and must set deadlySin before calling LoadModifiers, which uses it
 * to decide whether the entry is a sin or a virtue. Modifier cells are parsed by Explode and
 * profession cells by LoadProfessionConstraints. CheckConstraints later tests a person against
 * every collected constraint.
 */
using System;
using System.Collections.Generic;
using SOLDANO;
using UnityEngine;

namespace GARROTIX
{
    public class SinData
    {
        public int id;
        public string deck;
        public string text;
        public string whisper;
        public string group;
        public string forgiveMessage;
        public string punishMessage;
        public DeadlySin deadlySin;

        public CategoryExtreme extreme;

        /// <summary>
        /// Filled from the profession and season columns, and every entry must pass in
        /// CheckConstraints.
        /// </summary>
        public List<ISinConstraint> constraints;

        public IPerson.Gender genderRequirement = IPerson.Gender.Neutral;
        public GameTime.Season seasonRequirement = GameTime.Season.Any;

        public List<Modifier> modifiers;

        /// <summary>
        /// Each stays zero unless its modifier cell holds a Gold entry.
        /// </summary>
        public int forgiveGoldMod;
        public int punishGoldMod;
        public List<GameEventInterrupt> punishInterrupts { get; protected set; }
        public List<GameEventInterrupt> forgiveInterrupts { get; protected set; }

        public SinData()
        {
            id = -1;

            constraints = new List<ISinConstraint>();
            modifiers = new List<Modifier>();

            punishInterrupts = new List<GameEventInterrupt>();
            forgiveInterrupts = new List<GameEventInterrupt>();
        }

        public static SinData FromCSV(CSVData data, DeadlySins sins)
        {
            SinData sinData = new SinData();

            // A missing ID column leaves -1, while a blank cell reads as 0 through IntValue.
            sinData.id = data.ContainsKey("ID") ? data.IntValue("ID") : -1;
                
            // A missing column reads as "#ERROR" through the CSVData indexer instead of failing.
            sinData.text = data["Sin"];
            sinData.whisper = data["Whisper"];
            sinData.group = data["Group"]; 

            sinData.forgiveMessage = data["Forgive"];
            sinData.punishMessage = data["Punish"];

            //Determine category
            string category = data["Category"];
            // This must run before LoadModifiers, which indexes modifiers by this value.
            sinData.deadlySin = DeadlySins.GetDeadlySin(category);

            //@Optional: Gender requirement
            sinData.genderRequirement = GenderFromString(data["Gender Requirement"]);

            //Determine Profession requirement
            sinData.LoadProfessionConstraints(data["Profession Requirement"]);

            //@Optional: Season requirement
            sinData.seasonRequirement = GameTime.GetSeasonFromString(data["Season Requirement"]);
            // A constraint is added only for a real season, since Any means no restriction.
            if (sinData.seasonRequirement != GameTime.Season.Any)
            {
                sinData.constraints.Add(new SeasonSinConstraint(sinData.seasonRequirement));
            }

            sinData.LoadModifiers(data, sins);

            return sinData;
        }

        private void LoadModifiers(CSVData data, DeadlySins sins)
        {
            string forgiveString = data["Forgive Sin Modifiers"];
            string punishString = data["Punish Sin Modifiers"];

            var forgiveMods = Explode(forgiveString);
            var punishMods = Explode(punishString);

            // Builds one Modifier per category in sins.categories order, with 0 for any category
            // the cells leave out.
            for (int i = 0; i < sins.categories.Length; i++)
            {
                DeadlySinCategory category = sins.categories[i];

                Modifier mod = new Modifier();
                mod.category = category;

                if (forgiveMods.ContainsKey(category.name))
                    mod.onForgive = forgiveMods[category.name];
                else
                    mod.onForgive = 0;

                if (punishMods.ContainsKey(category.name))
                    mod.onPunish = punishMods[category.name];
                else
                    mod.onPunish = 0;

                modifiers.Add(mod);
            }

            // Gold and Stake are extra keys beside the category names. Stake adds a burn-on-stake
            // interrupt to the outcome whose cell holds it.
            if (forgiveMods.ContainsKey("Gold"))
                forgiveGoldMod = forgiveMods["Gold"];

            if (punishMods.ContainsKey("Gold"))
                punishGoldMod = punishMods["Gold"];

            if (forgiveMods.ContainsKey("Stake"))
            {
                GameEventInterrupt stake = new GameEventInterrupt();
                stake.type = ScriptNodes.GameEventNode.Type.BurnOnStake;
                stake.id = "burn_on_stake";

                forgiveInterrupts.Add(stake);
            }
            if (punishMods.ContainsKey("Stake"))
            {
                GameEventInterrupt stake = new GameEventInterrupt();
                stake.type = ScriptNodes.GameEventNode.Type.BurnOnStake;
                stake.id = "burn_on_stake";

                punishInterrupts.Add(stake);
            }

            //Determine sin or virtue
            var modifier = this.modifiers[(int)deadlySin];
            int onForgive = modifier.onForgive;
            // A non-negative forgive modifier on the sin's own category marks a sin and a negative
            // one marks a virtue: "Pride(2)" or no entry gives Sin, and "Pride(-2)" gives Virtue.
            if (onForgive >= 0)
            {
                extreme = CategoryExtreme.Sin;
            }
            else
            {
                extreme = CategoryExtreme.Virtue;
            }
        }

        private void LoadProfessionConstraints(string str)
        {
            // A blank cell adds no profession constraint at all.
            if (String.IsNullOrEmpty(str)) return;

            List<ISinConstraint> constraints = new List<ISinConstraint>();

            // The cell holds comma-separated alternatives: "Baker,{Deck:Town}" gives a profession
            // constraint and a deck constraint.
            string[] lines = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                int stIndex = line.IndexOf("{");
                int fnIndex = line.IndexOf("}");

                if (stIndex != -1 && fnIndex != -1)
                {
                    // The text between the braces is passed whole, so "{Deck:Town}" passes
                    // "Deck:Town". Braced text naming neither "Deck:" nor "Wealth" is dropped
                    // without a warning.
                    string fn = line.Substring(stIndex + 1, fnIndex - stIndex - 1);
                    if (fn.Contains("Deck:"))
                    {
                        constraints.Add(new DeckSinConstraint(fn));
                    }
                    else if (fn.Contains("Wealth"))
                    {
                        constraints.Add(new WealthSinConstraint(fn));
                    }
                }
                else if (stIndex == -1 && fnIndex == -1)
                {
                    // Plain text becomes a profession constraint exactly as written, surrounding
                    // spaces included.
                    constraints.Add(new ProfessionSinConstraint(line));
                }
                else
                {
                    Debug.LogWarning("[SinData] Unparsed profession constraint line: " + line);
                }
            }

            if (constraints.Count == 0)
                return;

            // A single constraint is added directly, while several are wrapped together in one
            // ORSinConstraint.
            if (constraints.Count == 1)
            {
                this.constraints.Add(constraints[0]);
            }
            else
            {
                this.constraints.Add(new ORSinConstraint(constraints));
            }
        }

        public bool CheckConstraints(IPerson person)
        {
            // Every constraint must pass, and with no constraints any person qualifies.
            for (int i = 0; i < constraints.Count; i++)
            {
                var constraint = constraints[i];
                if (!constraint.Check(person))
                    return false;
            }

            return true;
        }

        public static IPerson.Gender GenderFromString(string str)
        {
            // Unlike IPerson.GenderFromString, a blank cell means Neutral and unknown text throws,
            // which aborts the row.
            if (str == "Male") return IPerson.Gender.Male;
            else if (str == "Female") return IPerson.Gender.Female;
            else if (str == "Neutral" || str == "") return IPerson.Gender.Neutral;
            else throw new Exception("Unexpected type of gender: " + str);
        }

        public static string GenderToString(IPerson.Gender gender)
        {
            if (gender == IPerson.Gender.Male) return "Male";
            else if (gender == IPerson.Gender.Female) return "Female";
            else if (gender == IPerson.Gender.Neutral) return "Neutral";
            else throw new Exception("Unexpected gender: " + gender);
        }

        public static Dictionary<string, int> Explode(string contents)
        {
            var result = new Dictionary<string, int>();
            // Each line of the cell has the form Name(value), and an empty cell gives an empty
            // dictionary.
            string[] lines = contents.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < lines.Length; i++)
            {
                // The split is on both parentheses: "Gold(-10)" gives "Gold" and "-10", stored as
                // -10, while "Stake" gives one piece, stored as 1.
                var columns = lines[i].Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length != 2)
                {
                    if (columns[0] == "Stake")
                    {
                        result[columns[0]] = 1;
                    }
                    else
                    {
                        Debug.LogWarning("[SinData] Unexpected line: " + lines[i]);
                    }
                }
                else
                {
                    // int.Parse throws on non-integer text such as "Pride(x)", and a repeated name
                    // keeps its last value.
                    result[columns[0]] = int.Parse(columns[1]);
                }

            }

            return result;
        }

        public struct Modifier
        {
            public DeadlySinCategory category;
            public int onForgive;
            public int onPunish;
        }
    }
}
