/*
 * Holds the seven sin categories and counts how often each has been drawn. Initialize must run
 * first: it stores the game and fills the categories from the category and tavern-event CSVs, and
 * the save methods later read the game's top panel. OnSinDrawn keeps the per-category counts with
 * their minimum and maximum, and GetDrawWeight turns these into weights that favour rarely drawn
 * categories. EndGameAvailable checks each category's value against bonus-adjusted limits, and the
 * static helpers map sin and virtue names to DeadlySin values.
 */
using SOLDANO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace GARROTIX
{
    public class DeadlySins : ScriptableObject
    {
        public int minOccurences;
        public int maxOccurences;
        /// <summary>
        /// Indexed by the integer value of DeadlySin, as GetCategoryByType and EndGameAvailable
        /// cast between them; occurences uses the same indices.
        /// </summary>
        public DeadlySinCategory[] categories = new DeadlySinCategory[7];
        public int[] occurences = new int[7];
        Game game;

        public List<SinData> allSins { get; protected set; }

        public DeadlySins()
        {

        }

        /// <summary>
        /// Unity calls OnEnable when the asset is loaded or created, so allSins starts as a fresh
        /// empty list.
        /// </summary>
        public void OnEnable()
        {
            allSins = new List<SinData>();
        }

        public void Initialize(Game game)
        {

            this.game = game;
            GameData data = game.data;


            // Rows are matched by the CategoryID column against each category's originalSinName;
            // unmatched rows are logged and skipped.
            CSVReader categoryData = new CSVReader(data.sinCategoryData.bytes);
            for (int i = 0; i < categoryData.data.Count; i++)
            {
                CSVData csvData = categoryData.data[i];
                DeadlySinCategory category = GetCategoryByOldId(csvData["CategoryID"]);
                if (category != null)
                {
                    category.FromCSV(csvData);
                }
                else
                {
                    Debug.LogWarning("[Unknown sin category: " + csvData["CategoryID"]);
                }

            }

            CSVReader tavernEventData = new CSVReader(data.tavernEvents.bytes);
            for (int i = 0; i < tavernEventData.data.Count; i++)
            {
                CSVData csvData = tavernEventData.data[i];
                DeadlySinCategory category = GetCategoryByOldId(csvData["Category"]);
                if (category != null)
                {
                    List<string> tEvents = new List<string>();
                    // The six tavern events go in column order -15, -7, -3, 3, 7, 15, and
                    // SetTavernEvents receives them in that order.
                    tEvents.Add(csvData["-15"]);
                    tEvents.Add(csvData["-7"]);
                    tEvents.Add(csvData["-3"]);
                    tEvents.Add(csvData["3"]);
                    tEvents.Add(csvData["7"]);
                    tEvents.Add(csvData["15"]);
                    category.SetTavernEvents(tEvents);
                }
                else
                {
                    Debug.LogWarning("Unknown sin category: " + csvData["Category"]);
                }
            }
        }

        /// <summary>
        /// Resets only the category objects; the draw counts and their minimum and maximum stay as
        /// they are.
        /// </summary>
        public void Create()
        {
            for (int i = 0; i < categories.Length; i++)
            {
                categories[i].Reset();
            }
        }

        public DeadlySinCategory GetCategoryByOldId(string categoryID)
        {
            for (int i = 0; i < categories.Length; i++)
            {
                if (categories[i].originalSinName == categoryID)
                {
                    return categories[i];
                }
            }
            return null;
        }

        public int GetCategoryIndexByOldId(string categoryID)
        {
            for (int i = 0; i < categories.Length; i++)
            {
                if (categories[i].originalSinName == categoryID)
                {
                    return i;
                }
            }
            return -1;
        }

        public DeadlySinCategory GetCategoryByType(DeadlySin category)
        {
            if (category == DeadlySin.Invalid)
                return null;
            return categories[(int)category];
        }

        /// <summary>
        /// Categories are checked in array order, and within one the virtue limit comes before the
        /// sin limit, so the first hit wins. Example: a value of -20 against a virtue limit of -15
        /// returns that category's endingVirtue and sets category to it. With no hit, null is
        /// returned and category is left unchanged.
        /// </summary>
        public string EndGameAvailable(ref DeadlySinCategory category)
        {
            for (int c = 0; c < categories.Length; c++)
            {
                DeadlySin ds = (DeadlySin)c;
                int vlimit = game.bonuses.GetDeadlySinLimit(ds, CategoryExtreme.Virtue);
                int slimit = game.bonuses.GetDeadlySinLimit(ds, CategoryExtreme.Sin);

                if (categories[c].value <= vlimit)
                {
                    category = categories[c];
                    return categories[c].endingVirtue;
                }
                if (categories[c].value >= slimit)
                {
                    category = categories[c];
                    return categories[c].endingSin;
                }
            }
            return null;
        }

        public void OnSinDrawn(ISin sin)
        {
            // Starting at int.MaxValue lets the loop take the smallest count. maxOccurences is not
            // reset, because counts only grow here.
            minOccurences = int.MaxValue;

            DeadlySinCategory scat = categories[(int)sin.GetDeadlySin()];
            for (int o = 0; o < occurences.Length; o++)
            {
                if (categories[o] == scat)
                {
                    occurences[o]++;
                }

                if (occurences[o] < minOccurences)
                {
                    minOccurences = occurences[o];
                }
                if (occurences[o] > maxOccurences)
                {
                    maxOccurences = occurences[o];
                }
            }
        }

        public float GetDrawWeight(DeadlySinCategory sc)
        {
            int index = -1;
            for (int i = 0; i < categories.Length; i++)
            {
                if (categories[i] == sc)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                return 0.0f;
            }
            // When all counts are equal, as right after Reset, every category weighs 1 and no
            // division by zero happens.
            if (minOccurences == maxOccurences)
                return 1.0f;

            // Example: counts range from 2 to 6 and this category has 4, so the norm is 0.5 and
            // the weight is 1 - 0.475 = 0.525. The least drawn category gets 1.0 and the most
            // drawn 0.05.
            float occurenceNorm = ((float)occurences[index] - minOccurences) / (maxOccurences - minOccurences);
            return 1.0f - occurenceNorm * 0.95f;
        }

        public void Reset()
        {
            for (int c = 0; c < categories.Length; c++)
            {
                categories[c].Reset();
                occurences[c] = 0;
            }
            minOccurences = 0;
            maxOccurences = 0;
        }

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();

            JSONArray categoryArray = new JSONArray();
            for (int i = 0; i < categories.Length; i++)
            {
                categoryArray.Add(categories[i].ToJSON());
            }
            root["categories"] = categoryArray;

            JSONArray occurencesArray = new JSONArray();
            for (int i = 0; i < occurences.Length; i++)
            {
                occurencesArray.Add(new JSONData(occurences[i]));
            }

            root["occurences"] = occurencesArray;
            // Saves the top panel's letter view for FromJSON to restore; game must already be set
            // by Initialize.
            root["letterViewMode"].AsBool = game.topPanel.sinCategories.letterView;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            var categoryArray = root["categories"].AsArray;
            // A missing or wrongly sized array resets the categories instead of loading them, and
            // the draw counts are then left untouched.
            if (categoryArray == null || categoryArray.Count != categories.Length)
            {
                Create();
            }
            else
            {
                for (int i = 0; i < categories.Length; i++)
                {
                    categories[i].FromJSON(categoryArray[i]);
                }

                var occurencesArray = root["occurences"].AsArray;
                // Reads only as many counts as were saved; any further entries keep their current
                // values.
                for (int i = 0; i < occurencesArray.Count; i++)
                {
                    occurences[i] = occurencesArray[i].AsInt;
                }

                // Min and max are not saved but recomputed from all seven loaded counts.
                minOccurences = maxOccurences = occurences[0];
                for (int i = 0; i < occurences.Length; i++)
                {
                    if (minOccurences > occurences[i])
                        minOccurences = occurences[i];
                    if (maxOccurences < occurences[i])
                        maxOccurences = occurences[i];
                }
            }

            // Read in both branches. When true, game starts SwapThumbView(true) on the top panel's
            // sin categories.
            bool letterViewMode = root["letterViewMode"].AsBool;
            if (letterViewMode)
            {
                game.StartCoroutine(game.topPanel.sinCategories.SwapThumbView(true));
            }
        }

        /// <summary>
        /// Exact, case-sensitive match. Two names can map to the same value, such as Pride and
        /// Boast to Boast, and anything else returns Invalid.
        /// </summary>
        public static DeadlySin GetDeadlySin(string sinName)
        {
            if (sinName == "Pride" || sinName == "Boast")
                return DeadlySin.Boast;
            if (sinName == "Avarice")
                return DeadlySin.Avarice;
            if (sinName == "Lust")
                return DeadlySin.Lust;
            if (sinName == "Anger" || sinName == "Wrath")
                return DeadlySin.Anger;
            if (sinName == "Nonchalance" || sinName == "Sloth")
                return DeadlySin.Nonchalance;
            if (sinName == "Consumption" || sinName == "Gluttony")
                return DeadlySin.Consumption;
            if (sinName == "Envy")
                return DeadlySin.Envy;
            return DeadlySin.Invalid;
        }

        /// <summary>
        /// A sin name sets extreme to Sin. Otherwise extreme becomes Virtue and the virtue name
        /// picks its paired sin: Patience gives Anger with Virtue. An unknown string gives Invalid
        /// with extreme Virtue.
        /// </summary>
        public static void ParseBalanceString(string str, ref DeadlySin sin, ref CategoryExtreme extreme)
        {
            sin = GetDeadlySin(str);
            if (sin != DeadlySin.Invalid)
            {
                extreme = CategoryExtreme.Sin;
                return;
            }
            extreme = CategoryExtreme.Virtue;
            if (str == "Humility")
                sin = DeadlySin.Boast;
            else if (str == "Generosity")
                sin = DeadlySin.Avarice;
            else if (str == "Chastity")
                sin = DeadlySin.Lust;
            else if (str == "Patience")
                sin = DeadlySin.Anger;
            else if (str == "Diligence")
                sin = DeadlySin.Nonchalance;
            else if (str == "Abstinence")
                sin = DeadlySin.Consumption;
            else if (str == "Kindness")
                sin = DeadlySin.Envy;
            else
                sin = DeadlySin.Invalid;
        }
    }
}
