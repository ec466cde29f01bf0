/*
 * Wraps a StoryCard as a situation, and the card's isSpecialEvent flag sets the result to
 * SpecialEvent or Story. A card can be prewarmed, which binds its data to the game and begins it
 * ahead of play. Play counts the play and hands card decisions to the story. On restore from a
 * saved reference, the story is found by deck and name, an optional payload forces its current
 * stage, and it is accepted only if it has a current stage.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using SOLDANO;
using LORNEREX;
using ContentNodes;

namespace GARROTIX {
    public class StorySituation : ISituation {

        public StorySituation() : base(Type.Story) {
            result = Result.Story;
        }

        public StoryCard story { get; protected set; }

        public void PreWarm(StoryCard card) {
            story = card;
            prewarmed = true;

            result = card.data.isSpecialEvent ? Result.SpecialEvent : Result.Story;
        }

        public void Initialize(Game game, StoryCard story) {
            this.game = game;
            this.story = story;

            result = story.data.isSpecialEvent ? Result.SpecialEvent : Result.Story;
        }

        /// <summary>
        /// Any exception while reaching the current stage, such as missing data, counts as not
        /// playable.
        /// </summary>
        public bool CanBePlayed() {
            try {
                return story.data.stage.current != null;
            } catch (Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Uses game, which this class assigns only in Initialize, so Initialize must run before
        /// this overload.
        /// </summary>
        public void PreWarm() {
            story.data.Bind(game);
            story.Begin();
        }

        public override void Play() {
            // Counted before the story plays, so the count includes this play.
            story.timesPlayed += 1;

            game.confessionary.card.SetCallback(OnPlayerDecision);
            story.Play();
        }

        public override void OnPlayerDecision(bool right) {
            story.OnPlayerDecision(right);
        }

        public override string GetID() {
            if (story != null && story.data != null) {
                return story.data.name;
            }

            return null;
        }

        public override IPerson GetPerson() {
            return story.character;
        }

        public override SituationID AsSituationID() {
            return new SituationID {
                type = Type.Story,
                deckID = story.data.deck,
                id = GetID(),
            };
        }

        public override void FromSituationID(SituationID sRef) {
            StoryCard target = game.decks.stories.Find(
                x => x.data.deck == sRef.deckID && x.data.name == sRef.id);

            if (target != null) {
                this.Initialize(game, target);
                if (sRef.payload != null) {
                    story.data.currentStage = sRef.payload;
                    sRef.payload = null; // clear it so forced story path wont remain in payload any more
                }

                // Checked after any forced stage from the payload has been applied.
                if (!CanBePlayed()) {
                    throw new Exception("[SituationDealer] Story " + target.data.name + " cannot be played.");
                }
            } else {
                throw new Exception("[SituationDealer] Cannot find story: " + sRef.id);
            }
        }

        public override AudioClip GetMumble() {
            return story.character.GetVoice(null, true);
        }
    }
}
