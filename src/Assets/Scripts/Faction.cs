/*
 * The factions: Neutral and the four card suits.
 */
namespace GARROTIX
{
    public enum Faction
    {
        Neutral,
        Spades,
        Hearts,
        Clubs,
        Diamonds
    }
}
