/*
 * Plays a chain of sins as one card by moving a caret through sins keyed by integer. Forgiving
 * moves the caret away from zero, going positive from 0, and punishing moves it toward zero, going
 * to -1 from 0. The stream is finished at 0 or at a key with no sin; from caret 1, forgive goes to
 * 2, punish to 1, then punish to 0. Save data holds the stream id and the caret, and FromJSON
 * finds the data across all decks and rebuilds the sins.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GARROTIX {
	public class SinStream : SOLDANO.Cards.IGameCard, ISin {
		Game game;

		public SinStreamData data { get; protected set; }

		int caret;
		Dictionary<int, Sin> sins = new Dictionary<int, Sin>();

		public SinStream(Game game) {
			this.game = game;
		}

		public SinStream(Game game, SinStreamData data) {
			this.game = game;
			this.data = data;
			CreateSins();
		}

		void CreateSins() {
			var list = data.sins;
			foreach (var elem in list) {
				sins[elem.Key] = new Sin(game, elem.Value);
			}
		}

		public string GetID() {
			if (data != null) {
				return "stream:" + data.id;
			}
			return null;
		}

		public string GetDeck() {
			if (data != null) {
				// The deck and the deadly sin come from the sin stored under key 0.
				return data.sins[0].deck;
			}
			return null;
		}

		public DeadlySin GetDeadlySin() {
			return data.sins[0].deadlySin;
		}
		
		public bool IsCompatible(IPerson person) {
			// A Neutral requirement accepts any gender, and every comma-separated profession rule
			// must pass.
			bool genderTest = person.GetGender() == data.genderRequirement || data.genderRequirement == IPerson.Gender.Neutral;
			if (!genderTest) {
				return false;
			}
			if (!string.IsNullOrEmpty(data.professionRequirement)) {
				var requirements = data.professionRequirement.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < requirements.Length; i++) {
					if (!CheckProfessionRequirement(person, requirements[i], game)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A rule passes on an exact profession match. Braced text such as "{Deck:Name}" checks
		/// whether that deck has the person's profession. Other braced text that contains &lt;,
		/// &gt;, &amp;, | or =, such as "{Wealth&gt;2}", is evaluated with Wealth set to the
		/// person's wealth and passes when the result is nonzero. A lone brace is logged, and
		/// anything else fails.
		/// </summary>
		private bool CheckProfessionRequirement(IPerson p, string requirement, Game game) {
			var profession = p.GetProfession();

			if (profession == requirement) {
				return true;
			}

			int left = requirement.IndexOf("{");
			int right = requirement.IndexOf("}");

			if (left != -1 && right != -1) {
				var extra = requirement.Substring(left + 1, right - left - 1);

				if (extra.Contains("Deck:")) {
					var deck = extra.Replace("Deck:", string.Empty);
					var gd = game.decks.GetDeck(deck);
					return gd.HasProfession(profession);
				} 

				var tokens = extra.Split(new char[] { '<', '>', '&', '|', '=' });

				if (tokens.Length > 1) {
					LORNEREX.EvalEngine ev = new LORNEREX.EvalEngine();
					ev.SetVariable("Wealth", (int)p.GetWealth());
					var result = ev.Evaluate(extra);
					return result != 0;
				}
			} else if (left != -1 || right != -1) {
				Debug.LogWarning("[Sin] Malformed profession requirement: " + requirement);
			}

			return false;
		}

		public void OnWillUse(IPerson person) {
		}

		public Sin GetCurrentSin() {
			if (!sins.ContainsKey(caret)) {
				Debug.LogWarning("[SinStream] Sin doesn't exist at caret: " + caret);
				return null;
			}
			return sins[caret];
		}

		public void Forgive() {
			if (!sins.ContainsKey(caret)) {
				Debug.LogWarning("[SinStream] Sin doesn't exist at caret: " + caret);
				return;
			}

			var current = sins[caret];

			current.Forgive();

			var oldC = caret;
			// At caret 0 or above, forgiving increments the caret, and below 0 it decrements it,
			// so 0 goes to 1 and -2 goes to -3.
			if (caret >= 0) {
				caret++;
			} else {
				caret--;
			}

			Debug.LogWarning("[SinStream] Forgiven. Moving from " + oldC + " to " + caret);
		}

		public void Punish() {
			if (!sins.ContainsKey(caret)) {
				Debug.LogWarning("[SinStream] Sin doesn't exist at caret: " + caret);
				return;
			}

			var current = sins[caret];

			current.Punish();
			
			var oldC = caret;
			// Punishing steps toward zero from either side, and from 0 it goes to -1.
			if (caret < 0) {
				caret++;
			} else {
				caret--;
			}
			Debug.LogWarning("[SinStream] Punished. Moving from " + oldC + " to " + caret);
		}

		public float GetForgiveIncome(WealthRanges wealthRanges, IPerson.Wealth wealth, ref int componentsAdded) {
			var s = GetCurrentSin();
			if (s == null) {
				return 0;
			}
			return s.GetForgiveIncome(wealthRanges, wealth, ref componentsAdded);
		}

		/// <summary>
		/// Caret 0 counts as finished, as does any caret that has moved past the keyed sins.
		/// </summary>
		public bool IsFinished() {
			if (caret == 0) {
				return true;
			}
			if (!sins.ContainsKey(caret)) {
				return true;
			}
			return false;
		}

		public void Reset() {
			caret = 0;
		}

		public JSONNode ToJSON() {
			var root = new JSONClass();
			root["type"] = "sinStream";
			root["id"].AsInt = data.id;
			root["caret"].AsInt = caret;
			return root;
		}

		public void FromJSON(JSONNode root) {
			var id = root["id"].AsInt;
			caret = root["caret"].AsInt;
			SinStreamData source = null;

			foreach (var entry in game.decks.decks) {
				var deck = entry.Value;
				// If several decks hold the id, the data and sins of the last match are kept.
				source = deck.sinStreams.Find(x => x.id == id);
				if (source != null) {
					data = source;
					CreateSins();
				}
			}

			if (data == null) {
				throw new Exception("Cannot find sin stream data for id: " + id);
			}
		}

	}
}
