namespace GARROTIX
{
    public class DeckSinConstraint : ISinConstraint
    {
        /// <summary>
        /// Just uses stripped string of sin deck: Deck:challenge_01 --> challenge_01
        /// </summary>
        private string deckID;

        public DeckSinConstraint(string deckID)
        {
            // Every "Deck:" in the id is removed, and an id without it passes through unchanged.
            this.deckID = deckID.Replace("Deck:", string.Empty);
        }

        /// <summary>
        /// Passes only when the deck with this id lists the person's profession.
        /// </summary>
        public override bool Check(IPerson person)
        {
            GameDeckDefinition deck = Game.Get().decks.GetDeck(deckID);
            return deck.HasProfession(person.GetProfession());
        }
    }
}
