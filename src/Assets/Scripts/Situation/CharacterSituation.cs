/*
 * Presents a named story character's confession card and applies the player's verdict. Play shows
 * the card with OnPlayerDecision as its callback, and the decision forgives or punishes the sin,
 * records any gold change and reports completion. AsSituationID and FromSituationID convert the
 * person and the sin to and from an id record, and draw a replacement person or sin when the
 * stored ones cannot be found.
 */
using UnityEngine;

namespace GARROTIX {

	public class CharacterSituation : ISituation {

		public StoryPerson person { get; protected set; }
		public Sin deed { get; protected set; }

		public CharacterSituation() : base(Type.Character) {
		}

		public override string GetID() {
			return person.name;
		}

		public override void Play() {
			// The callback is registered before the card is shown so that the card's answer
			// reaches OnPlayerDecision.
			game.confessionary.card.SetCallback(OnPlayerDecision);

			string info = RandomSituation.PreprocessSin(deed);

			if (Cheats.costlySanityChecks && !deed.IsCompatible(person)) {
				Debug.LogWarning("[RandomSituation] Incompatible sin is in play. Will continue...");
			}

			var card = game.confessionary.card;
			card.Show(deed.data, info, person);
		}

		public override IPerson GetPerson() {
			return person;
		}

		/// <summary>
		/// A right-side answer means forgiveness, and a left-side answer means punishment.
		/// </summary>
		public override void OnPlayerDecision(bool right) {
			if (right) {
				result = Result.Forgiven;
			} else {
				result = Result.Punished;
			}

			// The callback is cleared so the card no longer calls back into this situation once it
			// is resolved.
			game.confessionary.card.SetCallback(null);

			if (deed != null) {
				if (right) {
					deed.Forgive();
				} else {
					deed.Punish();
				}
			} else {
				Debug.LogWarning("[RandomSituation] Unhandled sin type: " + deed);
			}

			var data = deed.data;
			// Only the gold modifier that matches the verdict applies, and a zero modifier adds no
			// transaction. The modifier's sign picks between the two reason labels.
			if (right && data.forgiveGoldMod != 0) {
				var reason = data.forgiveGoldMod <= 0 ? "施舍" : "贿赂";
				game.purse.AddTransaction("Confession of " + person.GetFullName(), data.forgiveGoldMod, reason);
			} else if (!right && data.punishGoldMod != 0) {
				var reason = data.punishGoldMod <= 0 ? "施舍" : "贿赂";
				game.purse.AddTransaction("Confession of " + person.GetFullName(), data.punishGoldMod, reason);
			}

			// Listeners run before the situation handler is told that the situation is resolved.
			if (game.onSituationDone != null) {
				game.onSituationDone(this);
			}
			game.situationHandler.OnSituationResolved(this);
		}

		public override SituationID AsSituationID() {
			SituationID ret = new SituationID();
			ret.type = Type.Character;
			ret.deckID = deed == null ? string.Empty : deed.GetDeck();
			ret.id = GetID();
			ret.payload = deed == null ? string.Empty : deed.GetID();
			return ret;
		}
		public override void FromSituationID(SituationID sRef) {
			if (!string.IsNullOrEmpty(sRef.id)) {
				person = game.storyCharManager.Get(sRef.id);
			}

			if (person == null) {
				person = game.decks.confessions.story.Draw(null) as StoryPerson;
			}

			if (person == null) {
				throw new System.Exception("[CharacterSituation] No character to draw.");
			}

			if (!string.IsNullOrEmpty(sRef.payload)) {
				// The payload is split on ':' and its second token is parsed as the sin id, so
				// "x:12" yields 12.
				string[] tokens = sRef.payload.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
				int sinID = int.Parse(tokens[1]);
				deed = person.ExtractSin(sinID);
			}

			if (deed == null) {
				deed = person.GetSin() as Sin;
			}

			if (deed == null) {
				throw new System.Exception("[CharacterSituation] No sin to draw.");
			}
		}

		public override AudioClip GetMumble() {
			return person.GetVoice(deed, true);
		}
	}
}
