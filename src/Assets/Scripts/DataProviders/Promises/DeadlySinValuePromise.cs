/*
 * A promise that comes due when the current value of one deadly-sin category crosses a target:
 * strictly above it when bigger is set, strictly below it when smaller is set. Clone copies every
 * field into a freshly spawned instance, and ToJSON and FromJSON write and read the same four
 * extra keys on top of the base data, so a new field needs all three updated.
 */
using SimpleJSON;
using System;
using UnityEngine;

namespace GARROTIX
{
    [Serializable]
	public class DeadlySinValuePromise : IPromise 
	{
        public DeadlySin deadlySin = DeadlySin.Invalid;
        public int categoryTarget = 0;
        public bool bigger = false;
        public bool smaller = false;        

        public DeadlySinValuePromise() : base(Type.DeadlySinValue) { }        
        
        public override bool Check(Game game)
        {
            var category = game.sins.GetCategoryByType(deadlySin);
            if(category == null)
            {
                Debug.LogWarning("[DeadlySinValuePromise] Cannot find category for type: " + deadlySin);
                return false;
            }

            // Both flags can be set, which makes the promise due whenever the value differs from
            // the target; with neither set it never comes due. Example: target 3 with bigger gives
            // true at value 4 and false at 3.
            if (bigger && category.value > categoryTarget)
                return true;

            if (smaller && category.value < categoryTarget)
                return true;

            return false;
        }

        public override IPromise Clone()
        {
            DeadlySinValuePromise pAsDSPromise = IPromise.Spawn(type) as DeadlySinValuePromise;
            pAsDSPromise.situation = situation;
            pAsDSPromise.promisedWeight = promisedWeight;
            pAsDSPromise.deadlySin = deadlySin;
            pAsDSPromise.categoryTarget = categoryTarget;
            pAsDSPromise.bigger = bigger;
            pAsDSPromise.smaller = smaller;
            return pAsDSPromise;
        }

        public override JSONNode ToJSON()
        {
            JSONNode root = base.ToJSON();
            root["deadlySin"] = new JSONData((int)deadlySin);
            root["target"] = new JSONData(categoryTarget);
            root["bigger"] = new JSONData(bigger);
            root["smaller"] = new JSONData(smaller);
            return root;
        }

        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            deadlySin = (DeadlySin)root["deadlySin"].AsInt;
            categoryTarget = root["target"].AsInt;
            bigger = root["bigger"].AsBool;
            smaller = root["smaller"].AsBool;
        }
    }
}
