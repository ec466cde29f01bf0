using SimpleJSON;
using System;
using UnityEngine;

namespace GARROTIX
{
    [Serializable]
	public class DayEndPromise : IPromise 
	{
        /// <summary>
        /// The promise is due once one day is left, not zero.
        /// </summary>
        public int daysRemaining;

        public DayEndPromise() : base(Type.DayEnd) { }
        public DayEndPromise(SituationID sRef, int days, int weight) : base(Type.DayEnd)
        {
            this.situation = sRef;
            this.daysRemaining = days;
            this.promisedWeight = weight;
        }

        public override bool Check(Game game)
        {
            // remember, when we get to the last day of the promise so that we can evaluate it - we still need to have one more run (to let em know).
            return daysRemaining <= 1;    
        }

        public override IPromise Clone()
        {
            // Spawn(type) must return a DayEndPromise, or the cast gives null. Any new field must
            // be copied here and also saved in the JSON methods.
            DayEndPromise pAsDayEnd = IPromise.Spawn(type) as DayEndPromise;
            pAsDayEnd.situation = situation;
            pAsDayEnd.promisedWeight = promisedWeight;
            pAsDayEnd.daysRemaining = daysRemaining;
            return pAsDayEnd;
        }

        public override JSONNode ToJSON()
        {
            JSONNode root = base.ToJSON();
            root["daysRemaining"].AsInt = daysRemaining;
            return root;
        }

        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            // A missing key reads as 0, which makes Check true at once.
            daysRemaining = root["daysRemaining"].AsInt;
        }
    }
}
