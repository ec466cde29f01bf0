/*
 * An empty marker interface for decks; it declares no members.
 */
namespace SOLDANO.Cards
{
    public interface IDeck
    {
    }
}
