/*
 * A promise that counts down days: Check is met once daysRemaining is zero or below. Clone spawns
 * a fresh DayPromise through IPromise.Spawn and copies situation, weight and the count. ToJSON and
 * FromJSON add the "daysRemaining" key on top of the base fields, so save and load stay symmetric.
 */
using SimpleJSON;
using System;

namespace GARROTIX
{
    /* Kept once its days have run out (Promises.OnAdvanceDay counts them down). */
    [Serializable]
    public class DayPromise : IPromise
    {
        public int daysRemaining;

        public DayPromise() : base(Type.Day) { }

        public override bool Check(Game game)
        {
            return daysRemaining <= 0;
        }

        public override IPromise Clone()
        {
            DayPromise pAsDay = IPromise.Spawn(type) as DayPromise;
            pAsDay.situation = situation;
            pAsDay.promisedWeight = promisedWeight;
            pAsDay.daysRemaining = daysRemaining;
            return pAsDay;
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
            daysRemaining = root["daysRemaining"].AsInt;
        }
    }
}
