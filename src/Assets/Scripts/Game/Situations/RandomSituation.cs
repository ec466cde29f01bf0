/*
 * Runs an ordinary confession that pairs a person with a deed. The deed can be a single Sin, one
 * item of a SinGroup, or the current sin of a SinStream, and GetSin resolves whichever applies.
 * Play registers OnPlayerDecision on the confession card, fills name placeholders and shows the
 * card. The decision then forgives or punishes the deed, books any gold modifier in the purse, and
 * notifies listeners and, unless told not to, the situation handler.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

using UnityEngine;
using SOLDANO;
using LORNEREX;

namespace GARROTIX {
    // Usual confession situation
    public class RandomSituation : ISituation {

        public RandomSituation(bool ignoreParentHandler = false) : base(Type.Random) {
            this.ignoreParentHandler = ignoreParentHandler;
        }

        public IPerson person { get; protected set; }
        public ISin deed { get; protected set; }
        /// <summary>
        /// Index of the item within a SinGroup deed, set to the person's first available item
        /// during Initialize.
        /// </summary>
        int groupItemIdx = 0; // for group deeds only
        /// <summary>
        /// When true, resolution skips game.situationHandler and leaves the caller to continue the
        /// flow.
        /// </summary>
        bool ignoreParentHandler;

        public void Initialize(Game game, IPerson person) {
            this.game = game;
            this.person = person;

            // Draws from the global sin deck. A group with no item available for this person
            // throws instead of keeping an invalid index.
            this.deed = game.decks.sins.GetNextSin(person);
            if (deed is SinGroup) {
                var group = deed as SinGroup;
                int firstAvaKey = group.GetFirstAvailableIdx(person);
                if (firstAvaKey == -1) {
                    throw new Exception("Shouldn't construct RandomSituation from incompatible Group setup.");
                }

                groupItemIdx = firstAvaKey;
            }
        }

        public void Initialize(Game game, IPerson person, ISin deed) {
            this.game = game;
            this.person = person;
            this.deed = deed;

            if (this.deed is SinGroup) {
                var group = deed as SinGroup;
                int firstAvaKey = group.GetFirstAvailableIdx(person);
                if (firstAvaKey == -1) {
                    throw new Exception("Shouldn't construct RandomSituation from incompatible Group setup.");
                }

                groupItemIdx = firstAvaKey;
            }
        }

        public override string GetID() {
            if (person != null) {
                return person.data.GetRefID();
            }

            return null;
        }

        public Sin GetSin() {
            if (this.deed is Sin) {
                return (Sin)this.deed;
            } else if (this.deed is SinGroup) {
                return ((SinGroup)this.deed).GetSin(groupItemIdx);
            } else if (this.deed is SinStream) {
                return ((SinStream)this.deed).GetCurrentSin();
            }
            return null;
        }

        public override void Play() {
            // The callback is set before the card is shown, so the player's choice is routed to
            // this situation.
            game.confessionary.card.SetCallback(OnPlayerDecision);

            Sin actualSin = GetSin();
            string info = PreprocessSin(actualSin);

            ConfessionCard card = game.confessionary.card;
            card.Show(actualSin.data, info, person);
        }

        public override IPerson GetPerson() {
            return person;
        }

        public override void OnPlayerDecision(bool right) {
            // Clearing the callback first stops a later decision from reaching this situation
            // again.
            game.confessionary.card.SetCallback(null);

            if (right) {
                result = Result.Forgiven;
            } else {
                result = Result.Punished;
            }

            if (deed is Sin) {
                if (right) {
                    deed.Forgive();
                } else {
                    deed.Punish();
                }
            } else if (deed is SinGroup) {
                var group = deed as SinGroup;
                if (right) {
                    group.Forgive(groupItemIdx);
                } else {
                    group.Punish(groupItemIdx);
                }
            } else {
                // Any other deed type is only logged. Result, gold and notifications below still
                // run.
                Debug.LogWarning("[RandomSituation] Unhandled sin type: " + deed);
            }

            SinData data = GetSin().data;
            if (right && data.forgiveGoldMod != 0) {
                // Forgiven, apply forgive bonus
                String category = data.forgiveGoldMod <= 0 ? "Alms" : "Bribe";
                game.purse.AddTransaction("Confession of " + person.GetFullName(), data.forgiveGoldMod, category, false);
            } else if (!right && data.punishGoldMod != 0) {
                // Punished, apply punish penalty
                String category = data.punishGoldMod <= 0 ? "Alms" : "Bribe";
                game.purse.AddTransaction("Confession of " + person.GetFullName(), data.punishGoldMod, category, false);
            }

            if (game.onSituationDone != null) {
                game.onSituationDone.Invoke(this);
            }
            if (!ignoreParentHandler) {
                game.situationHandler.OnSituationResolved(this);
            }
        }

        /// <summary>
        /// The id is the person's reference id and the payload is the deed's id. FromSituationID
        /// uses both to find them again.
        /// </summary>
        public override SituationID AsSituationID() {
            return new SituationID {
                type = Type.Random,
                deckID = deed.GetDeck(),
                id = GetID(),
                payload = deed.GetID()
            };
        }

        public override void FromSituationID(SituationID sRef) {
            GameDecks decks = game.decks;
            RandomPerson target = null;

            if (!string.IsNullOrEmpty(sRef.id)) {
                target = decks.GetRandomPerson(sRef.id);
            }

            ISin sin = ISinUtility.Find(sRef.payload, sRef.deckID, game);

            // If either the person or the sin cannot be found, a fresh random person is drawn and
            // given the next sin from the deck.
            if (target == null || sin == null) {
                target = decks.confessions.random.Draw(null) as RandomPerson;
                Initialize(game, target);
            } else {
                Initialize(game, target, sin);
            }
        }

        public override AudioClip GetMumble() {
            return person.GetVoice(GetSin(), false);
        }

        public string GetTavernWhisper() {
            string whisper = GetSin().data.whisper;

            // Male persons get the male replacements for the three tokens. Every other gender,
            // neutral included, gets the female ones.
            if (person.GetGender() == IPerson.Gender.Male) {
                whisper = whisper.Replace("$gender$", "男人");
                whisper = whisper.Replace("$ppers$", "他");
                whisper = whisper.Replace("$ppos$", "他的");
            } else {
                whisper = whisper.Replace("$gender$", "女人");
                whisper = whisper.Replace("$ppers$", "她");
                whisper = whisper.Replace("$ppos$", "她的");
            }

            return whisper;
        }

        /// <summary>
        /// Replaces each $maleName, $femaleName or $neutralName token with a random first name of
        /// that gender, and no two tokens in one description share a name. Example: "$maleName saw
        /// $femaleName" first becomes a male name followed by " saw $femaleName", then the second
        /// token gets a female name. A $ that starts no such token is kept, and the search moves
        /// one character past it.
        /// </summary>
        public static String PreprocessSin(Sin sin) {
            NameManager nm = Game.Get().settlement.names;
            List<string> newNames = new List<string>();

            string desc = sin.description;
            int nameStart = -1;
            int searchFrom = 0;

            do {
                nameStart = desc.IndexOf('$', searchFrom);

                if (nameStart != -1) {
                    string head = desc.Substring(0, nameStart);
                    string rawModel = desc.Substring(nameStart + 1);

                    string postName = null;
                    IPerson.Gender gender = IPerson.Gender.Neutral;

                    if (rawModel.StartsWith("maleName")) {
                        gender = IPerson.Gender.Male;
                        postName = rawModel.Substring("maleName".Length);
                    } else if (rawModel.StartsWith("femaleName")) {
                        gender = IPerson.Gender.Female;
                        postName = rawModel.Substring("femaleName".Length);
                    } else if (rawModel.StartsWith("neutralName")) {
                        gender = IPerson.Gender.Neutral;
                        postName = rawModel.Substring("neutralName".Length);
                    }

                    if (postName != null) {
                        // it's a name, decode it!
                        string newName = null;
                        do {
                            // Draws again until the name is not already used in this description.
                            newName = nm.GetFirstName(gender);
                        } while (newNames.Contains(newName));

                        newNames.Add(newName);

                        // searchFrom is left unchanged after a replacement, so the next search
                        // rescans the rebuilt string from the same point and finds the following
                        // token.
                        desc = head + newName + postName;
                    } else {
                        searchFrom = nameStart + 1;
                    }
                }
            } while (nameStart != -1);

            return desc;
        }
    }
}
