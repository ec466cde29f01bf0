/*
 * A scripted person that ends the game. When the first season is about to start, it registers a
 * gold promise for its own situation, with weight 100, a target of 25 gold and the bigger flag
 * set. Its "end" script event ends the game through the game loop.
 */
using GARROTIX;
using LF.Cards.Special;
using SimpleJSON;
using UnityEngine;

namespace GARROTIXSpecialCards
{
	public class TheJester : ScriptedPerson
	{
		private const int startThreshold = 25;
        private const int price = 50;
		private Game game;

        public TheJester() : base() {}

		public override void Initialize (LORNEREX.IBBContext context)
		{
			base.Initialize (context);

			if (context is Game)
            {
                this.game = (context as Game);
                this.game.time.onGameEvent += OnTimeEvent;
            }
        }

        /// <summary>
        /// Only season 0 qualifies, so later seasons add no promise; without a Game context nothing
        /// happens.
        /// </summary>
        public void OnTimeEvent(GameTime.Event gameEvent)
        {
            if (this.game == null) { return; }

            if (gameEvent == GameTime.Event.OnSeasonWillStart && game.time.season == 0)
            {
                var promises = this.game.situations.promises;

                var promise = IPromise.Spawn(IPromise.Type.Gold) as GoldPromise;
                promise.goldTarget = startThreshold;
                promise.bigger = true;
                promise.situation = this.AsSituationRef();
                promise.promisedWeight = 100;
                promises.AddPromise(promise);
            }
        }

		/// <summary>
		/// Base handling takes priority; only "end" is handled here, and any other name returns
		/// false.
		/// </summary>
		public override bool OnEvent (string eventName)
		{
			var result = base.OnEvent (eventName);
			if (result) { return result; }
            result = true;

			if (eventName == "end")
            {
				game.loop.EndGame ("The Travelling Circus", null);
			}
            else
            {
                result = false;
			}

			return result;
		}

	}
}
