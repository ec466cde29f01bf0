using SOLDANO.Cards;

namespace GARROTIX
{
    /* A confessable deed: Sin, SinGroup or SinStream. */
    public interface ISin : IGameCard
    {
        string GetID();
        string GetDeck();
        DeadlySin GetDeadlySin();
        bool IsCompatible(IPerson person);
        void OnWillUse(IPerson person);
        /// <summary>
        /// Apply the player's verdict to this deed.
        /// </summary>
        void Forgive();
        void Punish();
    }
}
