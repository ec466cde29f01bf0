/*
 * Loads every CSV text asset under the Resources path "ConfessionChallenges/" once, at
 * construction, into a map from asset name to its list of SinData. When a challenge starts, it
 * creates fresh Sin instances from that list. The asset name serves as the challenge id and is
 * also written into each SinData's deck field.
 */
using System.Collections.Generic;
using SOLDANO;
using UnityEngine;

namespace GARROTIX
{
    public class ConfessionChallengesData
    {
        Game game;

        public Dictionary<string, List<SinData>> challenges;

        public ConfessionChallengesData(Game game)
        {
            this.game = game;

            challenges = new Dictionary<string, List<SinData>>();
            var textAssets = Resources.LoadAll<TextAsset>("ConfessionChallenges/");
            for(int i = 0; i < textAssets.Length; ++i)
            {
                var id = textAssets[i].name;
                var sins = new List<SinData>();

                var csvReader = new CSVReader(textAssets[i].bytes);
                for(int j = 0; j < csvReader.data.Count; ++j)
                {
                    var csvSin = csvReader.data[j];
                    var sinData = SinData.FromCSV(csvSin, game.sins);
                    sinData.deck = id;
                    sins.Add(sinData);
                }

                // Assigning by key means a repeated asset name replaces the earlier list instead
                // of throwing.
                challenges[id] = sins;
            }
        }

        /// <summary>
        /// An unknown challenge id gives an empty list. Each call builds new Sin objects over the
        /// shared SinData entries.
        /// </summary>
        public List<ISin> CreateSins(string challenge)
        {
            if(!challenges.ContainsKey(challenge))
                return new List<ISin>();

            var instances = new List<ISin>();
            var constSins = challenges[challenge];
            for(int i = 0; i < constSins.Count; ++i)
            {
                var sin = new Sin(game, constSins[i]);
                instances.Add(sin);
            }

            return instances;
        }
    }
}
