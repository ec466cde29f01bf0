using DecksTypes;
using System.Collections;
using UnityEngine;

namespace GARROTIX
{ 
    public class SeasonEndHandler : ISituationHandler
    {        
        public override void Initialize(Game game)
        {
            base.Initialize(game);
            Bind();
        }

        /// <summary>
        /// Order matters here. Pending end-of-day promises are handled first, then any seated
        /// person is removed, and then control passes back to the main loop.
        /// </summary>
        public IEnumerator Run()
        {
            // let's give us the illusion of animated actions
            if (game.situations.promises.HasEndOfDayPromise())
            {
                var handler = new DayEndPromiseHandler();
                // The promise handler owns input while it flushes, and this handler takes it back
                // afterwards.
                game.situationHandler = handler;
                handler.Initialize(game);
                handler.Bind();
                yield return handler.Flush();
            }
            // Rebound even when no promise handler ran.
            game.situationHandler = this;
            game.situationHandler.Bind();

            if (game.confessionary.current != null)
                yield return game.confessionary.RemovePersonAsync();
                     
            yield return new WaitForSeconds(0.33f);
            // Handing off to game.loop ends this handler's turn.
            game.situationHandler = game.loop;
            game.loop.Bind();
        }

        private IEnumerator DoPriestCutscene(Game game)
        {
            var confessionary = game.confessionary;
            yield return new WaitForSeconds(0.66f);

            /** bring in a silhouette */
            yield return game.confessionary.BringInAsync(active.GetPerson());

            string endText = "You processed every member of your parish.\n\n";
            endText += "They will come back next season.";

            // now, create a card that displays the message.
            var card = confessionary.card;
            card.SetCallback(null);

            var p = active.GetPerson();
            card.view.Show(p, endText, "Thanks God", "Wanted More");

            // Runs once. It waits for a single card cycle and ignores which answer was given.
            while (true)
            {
                yield return card.WaitCycle();
                break;
            }
            card.SetCallback(null); // due to sluggish controls... I don't wait for their answers, just remove the callback on the card.

            /** remove silhouette */
            yield return confessionary.RemovePersonAsync();
        }                
    }
}
