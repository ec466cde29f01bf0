/*
 * Keeps a queue of up to five situations drawn ahead from a SituationDealer. Replenish tops it up,
 * GetNext takes from the front, and the query methods inspect pending entries. ToJSON and FromJSON
 * store the queue as situation IDs.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GARROTIX
{
    public class SituationPreDraw
    {
        /// <summary>
        /// Upper bound on queued situations; Replenish stops at this count.
        /// </summary>
        private const int queueCount = 5;

        private SituationDealer dealer;

        public SituationPreDraw(SituationDealer dealer)
        {
            this.dealer = dealer;
            queue = new List<ISituation>();
        }

        public List<ISituation> queue { get; protected set; }

        public void Replenish()
        {
            while (queue.Count < queueCount)
            {
                // Checked before every draw, so filling stops as soon as the game is at season
                // end, possibly leaving fewer than five entries.
                if (Game.Get().IsAtSeasonEnd(true)) return;
                var nextSit = dealer.Draw();
                queue.Add(nextSit);
            }
        }

        /// <summary>
        /// First in, first out; returns null when the queue is empty.
        /// </summary>
        public ISituation GetNext()
        {
            if (queue.Count > 0)
            {
                var ret = queue[0];
                queue.RemoveAt(0);
                return ret;
            }
            return null;
        }

        public List<IWhisper> GetAsWhispers()
        {
            var ret = new List<IWhisper>();
            for (int i = 0; i < queue.Count; i++)
            {
                // Random and challenge entries become random whispers and every other type an
                // unhandled whisper, so the result keeps one entry per queued situation, in order.
                if (queue[i].type == ISituation.Type.Random || queue[i].type == ISituation.Type.Challenge)
                {
                    ret.Add(new RandomWhisper(queue[i] as RandomSituation));
                }
                else
                {
                    ret.Add(new UnhandledWhisper());
                }
            }
            return ret;
        }

        public int GetRegularConfessionCount()
        {
            int count = 0;
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].type == ISituation.Type.Random || queue[i].type == ISituation.Type.Challenge)
                {
                    count++;
                }
            }
            return count;
        }

        public void Reset()
        {
            queue.Clear();
        }

        #region Save/Load

        public JSONNode ToJSON()
        {
            var root = new JSONClass();
            var array = new JSONArray();
            for (int i = 0; i < queue.Count; i++)
            {
                array.Add(queue[i].AsSituationID().ToJSON());
            }
            root["buffer"] = array;
            return root;
        }

        /// <summary>
        /// Each ID is rebuilt by the dealer and appended to the current queue; IDs it cannot
        /// rebuild are skipped with a warning, so the loaded queue can be shorter than the saved
        /// one.
        /// </summary>
        public void FromJSON(JSONNode root)
        {
            var array = root["buffer"].AsArray;
            for (int i = 0; i < array.Count; i++)
            {
                var sitId = SituationID.FromJSON(array[i]);
                var sit = dealer.CreateSituation(sitId);
                if (sit == null)
                {
                    Debug.LogWarning("[SituationBuffer] Loaded situation is null. Continuing...");
                    continue;
                }
                queue.Add(sit);
            }
        }
        #endregion
    }
}
