/*
 * Holds an ordered stream of sins for one deck. FromCSV reads the stream's own row, then LoadSin
 * fills it with the sin rows whose StreamID matches, each keyed by its Order column.
 */
using System.Collections.Generic;
using SOLDANO;
using UnityEngine;

namespace GARROTIX
{
    public class SinStreamData : IDBlock
    {
        public string deck;

        public Dictionary<int, SinData> sins { get; protected set; }

        public string professionRequirement;
        public IPerson.Gender genderRequirement;

        public SinStreamData()
        {
            id = IDPool<SinStreamData>.GetNextID();
            sins = new Dictionary<int, SinData>();
        }

        public static SinStreamData FromCSV(CSVData data)
        {
            SinStreamData stream = new SinStreamData();
            stream.deck = data["Deck"];
            // The ID pooled by the constructor is replaced by the CSV ID before the stream is
            // reported to IDPool.
            stream.id = data.IntValue("ID");

            IDPool<SinStreamData>.OnItemLoaded(stream);

            stream.professionRequirement = data["Profession Requirement"];
            stream.genderRequirement = SinData.GenderFromString(data["Gender Requirement"]);

            return stream;
        }

        public void LoadSin(CSVData sinRow, DeadlySins categories)
        {
            int streamID = sinRow.IntValue("StreamID");
            // Rows that belong to other streams are skipped with a warning.
            if (streamID != this.id)
            {
                Debug.LogWarning("[SinStreamData] Given sin doesn't match the stream.");
                return;
            }

            int order = sinRow.IntValue("Order");

            if (this.sins.ContainsKey(order))
            {
                Debug.LogWarning("[SinStreamData] Stream already contains order: " + order + ". Will overwrite.");
            }

            var sin = SinData.FromCSV(sinRow, categories);
            // Each sin inherits the stream's deck.
            sin.deck = this.deck;

            // A repeated order replaces the earlier sin.
            this.sins[order] = sin;
        }
    }
}
