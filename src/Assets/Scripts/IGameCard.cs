using SimpleJSON;

namespace SOLDANO.Cards
{
    /* A card that a deck holds: saved and rebuilt (by Factory, from its "type") through JSON. */
    public interface IGameCard
    {
        JSONNode ToJSON();
        void FromJSON(JSONNode root);
    }
}
