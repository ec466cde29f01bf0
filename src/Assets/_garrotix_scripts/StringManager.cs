/*
 * Loads localized text from the game's string CSV into a dictionary keyed by each row's ID column,
 * and returns the String column for a key.
 */
using System.Collections.Generic;
using UnityEngine;
using SOLDANO;
namespace GARROTIX
{
    public class StringManager
    {
        private Dictionary<string, string> strings = new Dictionary<string, string>();

        public StringManager()
        {

        }

        public void Initialize(Game game)
        {
            GameData data = game.data;
            CSVReader reader = new CSVReader(data.strings.bytes);
            for (int i = 0; i < reader.data.Count; i++)
            {
                CSVData entry = reader.data[i];
                // A duplicate ID keeps the value from the later row.
                strings[entry["ID"]] = entry["String"];
            }
        }

        public string GetString(string key)
        {
            if (strings.ContainsKey(key))
                return strings[key];

            // A missing key returns this marker text instead of throwing.
            return "#ERROR";
        }
    }
}
