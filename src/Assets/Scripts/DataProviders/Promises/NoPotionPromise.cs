using System;

namespace GARROTIX
{
    /* Kept once the chloroform bought from the salesman is used up (MagicPotionResupply). */
    [Serializable]
    public class NoPotionPromise : IPromise
    {
        public NoPotionPromise() : base(Type.NoPotion) { }

        public override bool Check(Game game)
        {
            return game.purse.chloroform <= 0;
        }

        public override IPromise Clone()
        {
            NoPotionPromise pAsNoPotion = IPromise.Spawn(type) as NoPotionPromise;
            pAsNoPotion.situation = situation;
            pAsNoPotion.promisedWeight = promisedWeight;
            return pAsNoPotion;
        }
    }
}
