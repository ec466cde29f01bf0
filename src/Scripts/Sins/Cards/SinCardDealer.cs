/*
 * Deals sin cards, preferring those dealt fewer times and tracking how often each card has been
 * dealt. Cards are added with a count equal to the current minimum. GetNextSin picks among
 * compatible cards by category draw weight, favouring cards at the minimum count and falling back
 * to the rest. Save data keeps each card's JSON and count, and loading rebuilds the cards through
 * Factory or a supplied converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLDANO.Cards;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
    public class SinCardDealer
    {
        /// <summary>
        /// Pairs a card with the number of times it has been dealt.
        /// </summary>
        private class SinEntry
        {
            public ISin sin;
            public int occurences;
        }

        private const float streamChance = 0f;

        private List<SinEntry> sins;
        private Game game;

        /// <summary>
        /// Lowest and highest counts seen. New cards start at minOccurences, so they join the
        /// least-dealt group without jumping ahead of it.
        /// </summary>
        private int minOccurences;
        private int maxOccurences;

        public SinCardDealer(Game game)
        {
            this.game = game;
            this.sins = new List<SinEntry>();
        }

        public void Append(List<ISin> newSins)
        {
            for (int i = 0; i < newSins.Count; i++)
            {
                SinEntry e = new SinEntry();
                e.sin = newSins[i];
                e.occurences = minOccurences;
                sins.Add(e);
            }
        }

        /// <summary>
        /// Creates the deck's singular sins for this game and adds each at the current minimum
        /// count.
        /// </summary>
        public void Append(GameDeckDefinition deck)
        {
            List<IGameCard> newSins = deck.CreateSingularSins(game);

            for (int i = 0; i < newSins.Count; i++)
            {
                SinEntry e = new SinEntry();
                e.sin = newSins[i] as ISin;
                e.occurences = minOccurences;
                sins.Add(e);
            }
        }

        /// <summary>
        /// Get the next sin and count it as drawn once more.
        /// </summary>
        public ISin GetNextSin(IPerson p)
        {
            // Two pools: compatible cards at the minimum count, and all other compatible cards.
            Dictionary<SinEntry, int> weights = new Dictionary<SinEntry, int>();
            Dictionary<SinEntry, int> otherWeights = new Dictionary<SinEntry, int>();

            for (int i = 0; i < sins.Count; i++)
            {
                if (!sins[i].sin.IsCompatible(p)) continue;

                ISin sin = sins[i].sin;
                DeadlySinCategory category = game.sins.GetCategoryByType(sin.GetDeadlySin());
                float categoryWeight = game.sins.GetDrawWeight(category);
                if (sins[i].occurences == minOccurences)
                {
                    // The weight is the category draw weight times 100, rounded; for example, 0.35
                    // becomes 35 and 1.2 becomes 120.
                    weights[sins[i]] = Mathf.RoundToInt(100f * categoryWeight);
                }
                else
                {
                    otherWeights[sins[i]] = Mathf.RoundToInt(100f * categoryWeight);
                }

                SinEntry entry = sins[i];
                // These updates run only for compatible cards. The minimum is recomputed over all
                // entries after the draw anyway.
                if (entry.occurences < minOccurences)
                    minOccurences = entry.occurences;
                if (entry.occurences > maxOccurences)
                    maxOccurences = entry.occurences;
            }

            SinEntry res = null;
            // Example: with counts 2, 2 and 3 and a minimum of 2, only the two cards at 2 are
            // drawn from. If neither suits the person, the card at 3 can be drawn.
            if (weights.Count > 0)
            {
                res = SOLDANO.WeightedRandomizer.From<SinEntry>(weights).TakeOne();
            }
            else if (otherWeights.Count > 0)
            {
                res = SOLDANO.WeightedRandomizer.From<SinEntry>(otherWeights).TakeOne();
            }
            else
            {
                // When no card is compatible, nothing is counted and null is returned.
                return null;
            }

            res.occurences++;
            // Recomputed over every entry, compatible or not. The list cannot be empty here,
            // because a card was just drawn from it.
            minOccurences = sins.Min(x => x.occurences);
            // Lets the card react to being dealt; a Sin reports the draw to the sin manager.
            res.sin.OnWillUse(p);

            return res.sin;
        }

        /// <summary>
        /// Only Sin entries, including subclasses, are searched. They are matched on numeric id
        /// alone, and the first match wins.
        /// </summary>
        public Sin FindSin(int id)
        {
            for (int i = 0; i < sins.Count; i++)
            {
                if (sins[i].sin is Sin)
                {
                    Sin s = sins[i].sin as Sin;
                    if (s.data.id == id) return s;
                }
            }

            return null;
        }

        public Sin FindSin(int id, string deck)
        {
            for (int i = 0; i < sins.Count; i++)
            {
                if (sins[i].sin is Sin)
                {
                    Sin s = sins[i].sin as Sin;
                    if (s.data.id == id && s.data.deck == deck) return s;
                }
            }

            return null;
        }

        /// <summary>
        /// A group matches on its id and on the deck of its first member sin.
        /// </summary>
        public SinGroup FindSinGroup(string id, string deck)
        {
            for (int i = 0; i < sins.Count; i++)
            {
                if (sins[i].sin is SinGroup)
                {
                    SinGroup s = sins[i].sin as SinGroup;
                    if (s.data.id == id && s.GetDeck() == deck)
                        return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Example: counts 3, 4 and 6 with a minimum of 3 become 0, 1 and 3, and maxOccurences
        /// drops from 6 to 3.
        /// </summary>
        public void NormalizeOccurences()
        {
            for (int i = 0; i < sins.Count; i++)
            {
                sins[i].occurences -= minOccurences;
            }

            maxOccurences -= minOccurences;
            minOccurences = 0;
        }

        #region SAVE/LOAD

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["minOccurences"].AsInt = minOccurences;
            root["maxOccurences"].AsInt = maxOccurences;

            JSONArray array = new JSONArray();
            for (int i = 0; i < sins.Count; i++)
            {
                JSONClass sinRoot = new JSONClass();
                IGameCard sin = sins[i].sin;
                sinRoot["sin"] = sin.ToJSON();
                sinRoot["occurences"].AsInt = sins[i].occurences;
                array.Add(sinRoot);
            }
            
            root["entries"] = array;
            return root;
        }

        /// <summary>
        /// Entries are appended to the current list, not replacing it. With a converter, a null
        /// result skips the entry. Without one, Factory rebuilds the card, and anything that is not
        /// an ISin is dropped with a warning.
        /// </summary>
        public void FromJSON(JSONNode root, Func<JSONNode, ISin> func = null)
        {
            // Counts are restored as saved, not recomputed from the entries.
            minOccurences = root["minOccurences"].AsInt;
            maxOccurences = root["maxOccurences"].AsInt;
            
            JSONArray array = root["entries"].AsArray;
            for (int i = 0; i < array.Count; i++)
            {
                JSONNode sinRoot = array[i];
                SinEntry entry = new SinEntry();
                
                if (func == null)
                {
                    entry.sin = Factory.CardFromJSON(sinRoot["sin"]) as ISin;
                }
                else
                {
                    entry.sin = func(sinRoot["sin"]);
                    if (entry.sin == null)
                    {
                        Debug.LogWarning("[SinCardDealer] Sin card lost. Could not find id.");
                        continue;
                    }
                }
                
                entry.occurences = sinRoot["occurences"].AsInt;
                
                if (entry.sin != null)
                    sins.Add(entry);
                else
                    Debug.LogWarning("[SinCardDealer] Sin card lost. Could not load: " + (string) sinRoot["sin"]);
            }
        }

        #endregion
    }
}
