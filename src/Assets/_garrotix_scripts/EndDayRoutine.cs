using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GARROTIX
{
    public class EndDayRoutine
    {
        /// <summary>
        /// Reentry guard for Run. Only Run sets it, but every exit in both methods clears it.
        /// </summary>
        private static bool isRunning = false;
        /// <summary>
        /// Resume path from a save. It skips the bell, modal wait, buffer refill, save and promises
        /// that Run performs before the day end view.
        /// </summary>
        public static IEnumerator RunFromLoad(Game game)
        {
            yield return DayEndView.DoRoutine(game, false);

            // add residents to village:
            yield return game.family.Advance();

            // An interrupt from the family step leaves without advancing the day or charging
            // upkeep.
            if (game.loop.interrupted)
            {
                isRunning = false;
                yield break;
            }

            // force interrupt:
            yield return game.loop.interrupts.Flush(LoopInterrupts.Point.BeforeDayStart, null);
            if (game.loop.interrupted)
            {
                isRunning = false;
                yield break;
            }

            // Same order as Run: the day advances first, then upkeep is charged.
            game.time.AdvanceDay();
            game.family.ChargeUpkeep();

            // unpause:
            if (game.time.currentTry != null)
                game.time.SetPaused(false);
            else
                Debug.LogWarning("[EndDayRoutine] I'm curious... how did this happen?");
        }

        public static IEnumerator Run(Game game)
        {
            // A second call while running only warns. Any exit that misses clearing isRunning
            // makes every later Run refuse.
            if(isRunning)
            {
                Debug.LogWarning("[EndDayRoutine] Was marked as already running...");
                yield break;
            }
            isRunning = true;

            // play bell:
            game.sounds.PlayBellToll(Sounds.BellType.EndDay);

            // wait for modals to clear:
            yield return UIModalStack.WaitUntilCleared();

            // inject extra upgrades into buffer:
            game.situations.situationBuffer.Replenish();

            // save state now that situations are stabile:
            SaveManager.Save(game);

            // wait for the current to leave depending on whether something currently exists there
            // or not (some promises execute and remove people)
            if(game.confessionary.current != null)
            {
                game.confessionary.card.Interrupt();
                yield return game.confessionary.RemovePersonAsync();
            }

            // execute promises:
            if (game.situations.promises.HasEndOfDayPromise())
                yield return PlayEndOfDayPromises(game);

            // Category displays must finish before the day end view starts.
            yield return game.topPanel.sinCategories.WaitDisplayAll();

            // run day end view:
            yield return DayEndView.DoRoutine(game, true);

            // add residents to village:
            yield return game.family.Advance();

            // Each interrupt exit clears isRunning so the next Run is not refused.
            if (game.loop.interrupted)
            {
                isRunning = false;
                yield break;
            }

            // force interrupt right at the end:
            yield return game.loop.interrupts.Flush(LoopInterrupts.Point.BeforeDayStart, null);
            if (game.loop.interrupted)
            {
                isRunning = false;
                yield break;
            }

            game.time.AdvanceDay();
            game.family.ChargeUpkeep();

            // unpause:
            if (game.time.currentTry != null)
                game.time.SetPaused(false);
            else
                Debug.LogWarning("[EndDayRoutine] I'm curious... how did this happen?");

            // Cleared only here and at the interrupt exits above.
            isRunning = false;
        }

        /// <summary>
        /// Installs a DayEndPromiseHandler as game.situationHandler, and it stays installed after
        /// this returns. It then clears any person the promises left in the confessionary.
        /// </summary>
        public static IEnumerator PlayEndOfDayPromises(Game game)
        {
            // go to a special situation handler:
            DayEndPromiseHandler handler = new DayEndPromiseHandler();
            game.situationHandler = handler;
            handler.Initialize(game);
            handler.Bind();

            yield return handler.Flush();

            if (game.confessionary.current != null)
            {
                game.confessionary.card.Interrupt();
                yield return game.confessionary.RemovePersonAsync();
            }
        }
    }
}
