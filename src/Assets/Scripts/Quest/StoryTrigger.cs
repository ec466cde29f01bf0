/*
 * A quest trigger that moves a story to a chosen stage and pushes it into the situation pool with
 * a promised weight. It finds the StoryCard holding that story, gives the card the weight, and
 * re-adds the story as a situation.
 */
using UnityEngine;
using XNode;
using GARROTIX;
using System;

namespace QuestNodes {
    [CreateNodeMenu("QuestNode/Trigger/Story")]
    public class StoryTrigger : IQuestTrigger {

        [Input(ShowBackingValue.Unconnected, ConnectionType.Multiple)] public Link enter;

        public LORNEREX.Story story;
        public string stage;
        /// <summary>
        /// Used as both the card's weight and the situation's weight; -1 is its default when not
        /// set in the editor.
        /// </summary>
        public int promisedWeight = -1;

        public override void Trigger(bool prewarm)
        {
            /* Pick the correct stage. */
            story.currentStage = stage;

            /* We need it in the next pool! */
            Game game = Game.Get();
            GameDecks decks = game.decks;
            // The story's stage is already changed before this lookup, so it stays changed even
            // when no card is found.
            GARROTIX.StoryCard card = decks.stories.Find(x => x.data == story);
            if (card == null) {
                Debug.LogWarning("[StoryTrigger] Cannot find StoryCard for Story " + story.name + " in Deck " + story.deck + ".");
                return;
            }
            card.weight = promisedWeight;

            var dealer = game.situations;
            var situation = new SituationID {
                type = GARROTIX.ISituation.Type.Story,
                deckID = story.deck,
                id = story.name,
                baseWeight = promisedWeight
            };
            // Removing first keeps the story from appearing twice in the dealer and makes the new
            // weight replace any earlier one.
            dealer.RemoveSituation(situation);
            dealer.AddSituation(situation, promisedWeight);
        }
    }
}
