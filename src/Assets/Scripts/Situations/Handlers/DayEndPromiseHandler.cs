/*
 * Loops until GetEndOfDayPromise returns null. Each promise becomes a situation (Story ones are
 * prewarmed), which is made active, and its person is brought into the confessional. The coroutine
 * then waits frame by frame for OnSituationResolved. If SituationEnd interrupt routines are
 * queued, it removes the person and flushes them before asking for the next promise.
 */
using System.Collections;

namespace GARROTIX
{
    // Plays the due end-of-day promises in the confessional, one after another.
    public class DayEndPromiseHandler : ISituationHandler
    {
        private bool resolved;

        public IEnumerator Flush()
        {
            IPromise promise = game.situations.promises.GetEndOfDayPromise();

            while (promise != null)
            {
                ISituation situation = game.situations.CreateSituation(promise.situation);

                if (situation != null)
                {
                    if (situation.type == ISituation.Type.Story)
                        (situation as StorySituation).PreWarm();

                    active = situation;
                    // Cleared before the person comes in, so an earlier resolution cannot end this
                    // wait.
                    resolved = false;
                    game.confessionary.BringIn(situation.GetPerson());

                    while (!resolved)
                        yield return null;

                    if (game.loop.interrupts.PeekRoutineCount(LoopInterrupts.Point.SituationEnd) > 0)
                    {
                        yield return game.confessionary.RemovePersonAsync();
                        yield return game.loop.interrupts.Flush(LoopInterrupts.Point.SituationEnd);
                    }
                }

                promise = game.situations.promises.GetEndOfDayPromise();
            }
        }

        public override void OnSituationResolved(ISituation situation)
        {
            base.OnSituationResolved(situation);
            resolved = true;
        }
    }
}
