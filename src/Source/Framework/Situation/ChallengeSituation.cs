/*
 * A random situation whose sin comes from an active confession challenge. Initialize finds the
 * challenge named by the reference's deckID, takes the named person or draws one from the
 * confessions pool, and then asks the challenge for a deed. If any step fails, canBePlayed is set
 * to false and the later steps are skipped. Decisions are passed to the challenge before the base
 * class handles them.
 */
using UnityEngine;

namespace GARROTIX
{
    public class ChallengeSituation : RandomSituation
    {
        public bool canBePlayed { get; protected set; }

        private ConfessionChallenge challenge;

        public ChallengeSituation() : base(false)
        {
            type = Type.Challenge;
            canBePlayed = true;
        }

        public void Initialize(Game game, SituationID sRef)
        {
            this.game = game;

            challenge = game.challenges.activeConfessionChallenges.Find(x => x.id == sRef.deckID);
            if (challenge == null)
            {
                Debug.LogWarning("[ChallengeSituation] Cannot find active situation for id: " + sRef.deckID);
                canBePlayed = false;
                return;
            }

            // An empty id means no particular person was named, so a random one is drawn instead.
            if (!string.IsNullOrEmpty(sRef.id))
            {
                person = game.decks.GetRandomPerson(sRef.id);

                if (person == null)
                {
                    canBePlayed = false;
                    return;
                }
            }
            else
            {
                person = game.decks.confessions.random.Draw(null) as RandomPerson;
            }

            deed = challenge.Draw(person);
            if (deed == null)
            {
                Debug.LogWarning("[ChallengeSituation] Cannot find sin for given person.");
                canBePlayed = false;
                return;
            }

            canBePlayed = true;
        }

        public override void OnPlayerDecision(bool right)
        {
            // Right means forgive and left means punish. The challenge hears the decision before
            // the base class does.
            if (right)
            {
                result = Result.Forgiven;
            }
            else
            {
                result = Result.Punished;
            }
            challenge.OnDecision(right);
            base.OnPlayerDecision(right);
        }

        public override SituationID AsSituationID()
        {
            SituationID id = new SituationID();
            id.type = Type.Challenge;
            id.deckID = challenge.id;
            id.id = GetID();
            // The payload keeps the deed's id, next to the challenge id stored in deckID.
            id.payload = deed.GetID();
            return id;
        }

        public override void FromSituationID(SituationID sRef)
        {
            return;
        }
    }
}
