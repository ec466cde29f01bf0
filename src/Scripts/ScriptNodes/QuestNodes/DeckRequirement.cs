/*
 * Quest requirement that is met when the named deck in the game's deck collection is in use; an
 * empty name never counts as met. Its description is the deck name, and triggering it does
 * nothing.
 */
using LORNEREX;
using LORNEREX.Nodes;
using XNode;

namespace QuestNodes
{
    public class DeckRequirement : IQuestRequirement
    {

        [Input] public Link enter;
        public string deckName;


        protected override void Init()
        {
            base.Init();
            name = "Deck";
        }
        

        public override bool IsFulfilled()
        {
            if (string.IsNullOrEmpty(deckName))
            {
                return false;
            }
            
            return Game.Get().decks.GetDeck(deckName).isInUse;
        }


        public override string GetDescription()
        {
            return deckName;
        }

        public override void Trigger(bool prewarm)
        {
        }
    }

}
