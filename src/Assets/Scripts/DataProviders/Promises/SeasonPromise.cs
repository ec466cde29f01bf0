/*
 * A promise that comes due once its season countdown reaches zero. Nothing in this class
 * decrements seasonsRemaining, so whatever lowers it decides when Check turns true. Clone and the
 * JSON methods carry the countdown along with the base situation and weight.
 */
using SimpleJSON;
using System;
using UnityEngine;

namespace GARROTIX
{ 
    [Serializable]
	public class SeasonPromise : IPromise 
	{
        public int seasonsRemaining;

        public SeasonPromise() : base(Type.Season) { }
        public SeasonPromise(SituationID sRef, int season, int weight) : base(Type.Season)
        {
            situation = sRef;
            promisedWeight = weight;
            seasonsRemaining = season;            
        }

        public override bool Check(Game game)
        {
            // Because the test is <= 0, a countdown that goes negative still counts as due, and a
            // promise created with 0 seasons is due at once.
            return seasonsRemaining <= 0;
        }

        public override IPromise Clone()
        {
            SeasonPromise pAsSeasonPromise = IPromise.Spawn(type) as SeasonPromise;
            pAsSeasonPromise.situation = situation;
            pAsSeasonPromise.promisedWeight = promisedWeight;
            pAsSeasonPromise.seasonsRemaining = seasonsRemaining;
            return pAsSeasonPromise;
        }

        public override JSONNode ToJSON()
        {
            JSONNode root = base.ToJSON();
            root["seasonsRemaining"] = new JSONData(seasonsRemaining);
            return root;
        }

        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            seasonsRemaining = root["seasonsRemaining"].AsInt;
        }
    }
}
