/*
 * Builds a confession pool of a set size from two sub-decks: every card in story goes in first,
 * then random fills what is left. Completion is judged by the base deck's minimum occurrence
 * count. The size and both sub-decks are saved and restored along with the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GARROTIX
{
    public class ConfessionPool : OccurenceDeck
    {
        public OccurenceDeck random { get; protected set; }
        public OccurenceDeck story { get; protected set; }
        int size = 15;

        public ConfessionPool()
        {
            random = new OccurenceDeck();
            story = new OccurenceDeck();
        }

        public void Replenish()
        {
            Replenish(size);
        }

        /// <summary>
        /// Example: size 15 with 4 story cards and 20 random cards gives 4 + 11 = 15 entries; with
        /// only 8 random cards a warning is logged and the pool holds 12. Story cards are never
        /// capped, so 18 story cards give 18 entries and none from random.
        /// </summary>
        public void Replenish(int size)
        {
            this.size = size;
            entries = new List<OccurenceDeck.CardEntry>();

            OverrideOccurences(0);

            int n = story.Count();
            for (int i = 0; i < n; i++)
            {
                Append(story.Draw());
            }

            if ((size - n) > random.Count())
            {
                Debug.LogWarning("[ConfessionPool] Not enough cards available in random to fill the pool.");
            }

            for (int min = Mathf.Min(size - n, random.Count()), i = 0; i < min; i++)
            {
                Append(random.Draw());
            }
        }

        public void CompleteCurrentPool()
        {
            OverrideOccurences(1);
        }

        /// <summary>
        /// True only when the base minOccurences is exactly 1, the value CompleteCurrentPool passes
        /// to OverrideOccurences.
        /// </summary>
        public bool IsCompleted()
        {
            if (minOccurences != 1)
                return false;
            return true;
        }        

        public override JSONNode ToJSON()
        {
            JSONNode root = base.ToJSON();
            root["type"] = "ConfessionPool";
            root["size"].AsInt = size;
            root["random"] = random.ToJSON();
            root["story"] = story.ToJSON();
            return root;
        }

        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);

            size = root["size"].AsInt;

            random = new OccurenceDeck();
            random.FromJSON(root["random"]);

            story = new OccurenceDeck();
            story.FromJSON(root["story"]);
        }

        public void Reset()
        {
            random.OverrideOccurences(0);
            story.OverrideOccurences(0);
            Replenish(size);
        }
    }
}
