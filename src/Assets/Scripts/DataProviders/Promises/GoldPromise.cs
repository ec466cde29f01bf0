/*
 * Checks the purse against a gold threshold. With bigger set, it is met when goldCoins is strictly
 * above goldTarget; otherwise it is met when goldCoins is strictly below. Exactly goldTarget never
 * meets it: with a target of 50, 51 meets "bigger" and 49 meets "smaller". Clone copies situation,
 * weight, target and direction into a spawned instance. The "target" and "bigger" keys are written
 * and read symmetrically after the base fields.
 */
using SimpleJSON;
using System;

namespace GARROTIX
{
    /* Kept when the purse holds more (bigger) or less gold than the target. */
    [Serializable]
    public class GoldPromise : IPromise
    {
        public int goldTarget;
        public bool bigger;

        public GoldPromise() : base(Type.Gold) { }

        public override bool Check(Game game)
        {
            return bigger ? game.purse.goldCoins > goldTarget : game.purse.goldCoins < goldTarget;
        }

        public override IPromise Clone()
        {
            GoldPromise pAsGold = IPromise.Spawn(type) as GoldPromise;
            pAsGold.situation = situation;
            pAsGold.promisedWeight = promisedWeight;
            pAsGold.goldTarget = goldTarget;
            pAsGold.bigger = bigger;
            return pAsGold;
        }

        public override JSONNode ToJSON()
        {
            JSONNode root = base.ToJSON();
            root["target"] = new JSONData(goldTarget);
            root["bigger"] = new JSONData(bigger);
            return root;
        }

        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            goldTarget = root["target"].AsInt;
            bigger = root["bigger"].AsBool;
        }
    }
}
