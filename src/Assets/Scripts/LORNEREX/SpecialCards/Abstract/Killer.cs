/*
 * A scripted person whose scenario weight depends on two sin categories. Once it is initialized
 * with a Game, it re-evaluates after every finished situation: weight 50 when both the anger and
 * avarice categories reach the game's killer limit, otherwise 0, and 0 once it has played that
 * day. The day-ending event clears that appeared flag and rechecks, Play sets the flag and hides
 * the card, and the flag is saved to JSON. Its script events either charge a coin or, when there
 * is no money, schedule a promise for the next day.
 */
using GARROTIX;
using LF.Cards.Special;
using SimpleJSON;
using UnityEngine;

namespace GARROTIXSpecialCards
{
	public class Killer : ScriptedPerson
	{
		/// <summary>
		/// Weight given when the trigger conditions hold; the noMoney event also promises this
		/// weight.
		/// </summary>
		private const int triggerWeight = 50;

		private bool appearedToday = false;
		private DeadlySinCategory wrath;
		private DeadlySinCategory greed;
		private Game game;

        public Killer() : base() {}

		/// <summary>
		/// Only a Game context hooks up the time and situation events; with any other context game
		/// stays null, and RecheckTriggers just logs.
		/// </summary>
		public override void Initialize (LORNEREX.IBBContext context)
		{
			base.Initialize (context);

			if (context is Game) {
				this.game = (context as Game);
				this.game.time.onGameEvent += OnGameEvent;

				// Grab categories.
				var sins = this.game.sins;
				this.wrath = sins.GetCategoryByType (DeadlySin.Anger);
				this.greed = sins.GetCategoryByType (DeadlySin.Avarice);
                this.game.onSituationDone += RecheckTriggers;
			}
		}

		void RecheckTriggers(ISituation situation)
		{
			if (this.game == null) {
				context.OnLog ("No game set.");
				return;
			}

			// Identifies this card's own situation by the graph's deck and name, which is the key
			// OverrideWeight acts on.
			var situationRef = new SituationID ()
				{
					type = ISituation.Type.Scripted,
					deckID = graph.deck,
					id = graph.name
				};

			// If already appeared today, hide by setting to 0.
			if (appearedToday) {
				game.situations.OverrideWeight (situationRef, 0);
				return;
			}

			// Enable/disable situation based on numbers.
			int greaterEqualTo = this.game.bonuses.killerCategoryLimits;

			if (wrath.value >= greaterEqualTo && greed.value >= greaterEqualTo) {
				this.game.situations.OverrideWeight (situationRef, triggerWeight);
			} else {
				this.game.situations.OverrideWeight (situationRef, 0);
			}
		}

		void OnGameEvent(GameTime.Event gameEvent)
		{
			if (gameEvent == GameTime.Event.OnDayWillEnd) {
				this.appearedToday = false;
				// Passing null is fine because RecheckTriggers never reads its argument.
				RecheckTriggers (null);
			}
		}

		public override void Reset ()
		{
			base.Reset ();
			this.appearedToday = false;
		}

        /// <summary>
        /// Zeroing the weight alone would not hold, because the next RecheckTriggers would restore
        /// it; the flag keeps the card hidden until the day ends.
        /// </summary>
        public override void Play()
        {
            base.Play();

            if (game != null)
			{
                // Hide the card's presence in the scenario for today.
                game.situations.OverrideWeight(AsSituationRef(), 0);
				this.appearedToday = true;
            }
        }

        /// <summary>
        /// Base handling takes priority; an unknown name returns false so that the caller sees it
        /// as unhandled.
        /// </summary>
        public override bool OnEvent(string eventName)
        {
            var result = base.OnEvent(eventName);
            if (result) { return result; }

            if (this.game == null) { return result; }
            result = true;

            if (eventName == "coinSpent")
            {
                // A coinSpent event records a purse transaction of minus 5.
                this.game.purse.AddTransaction("Paid Mr. Jason", -5, null, false);
            }
            else if (eventName == "noMoney")
            {
                // A noMoney event adds a day promise with one day remaining that carries this
                // situation and weight 50.
                var promises = this.game.situations.promises;
                var promise = IPromise.Spawn(IPromise.Type.Day) as DayPromise;
                promise.daysRemaining = 1;
                promise.situation = this.AsSituationRef();
                promise.promisedWeight = triggerWeight;
                promises.AddPromise(promise);
            }
            else
            {
                result = false;
            }

            return result;
        }

		public override JSONNode ToJSON ()
		{
			var root = base.ToJSON ();
			root ["appearedToday"].AsBool = this.appearedToday;
			return root;
		}

		public override void FromJSON (JSONNode root)
		{
			base.FromJSON (root);
			this.appearedToday = root ["appearedToday"].AsBool;
		}
	}
}
