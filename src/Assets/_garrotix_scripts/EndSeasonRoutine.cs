using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace GARROTIX
{
    public class EndSeasonRoutine
    {
        private static bool isRunning = false;
        /// <summary>
        /// Resume path from a save that only replays the season end screen. It clears isRunning
        /// unconditionally and unpauses without the currentTry check EndDayRoutine makes.
        /// </summary>
        public static IEnumerator RunFromLoad(Game game)
        {
            yield return SeasonEndScreen.DoRoutine(game, false);

            // whether the game exits at Start() twice, or from a face-off, we will always proceed at the
            // same point to the new season:
            game.time.AdvanceSeason();
            game.family.ChargeUpkeep();

            // unpause:
            game.time.SetPaused(false);

            isRunning = false;
        }

        /// <summary>
        /// A non-null withUpgrade marks a special transition: no bell, and the upgrade screen
        /// replaces the normal end screen.
        /// </summary>
        public static IEnumerator Run(Game game, GameDeckDefinition withUpgrade = null)
        {
            if (isRunning)
            {
                Debug.LogWarning("[EndSeasonRoutine] Was marked as already running...");
                yield break;
            }
            // There is no interrupt exit here, so isRunning is cleared only after the whole
            // sequence completes.
            isRunning = true;

            Confessionary conf = game.confessionary;

            // if we're going to end the season as a normal season transition (i.e., not a special
            // transition with an upgrade), then play the end-of-season bell:
            if (withUpgrade == null)
                game.sounds.PlayBellToll(Sounds.BellType.EndSeason);

            yield return UIModalStack.WaitUntilCleared();

            // wait for the current to leave depending on whether something currently exists there
            // or not (some promises execute and remove people)
            if (conf.current != null)
            {
                conf.card.Interrupt();
                yield return conf.RemovePersonAsync();
            }

            yield return game.topPanel.sinCategories.WaitDisplayAll();

            // sanity check:
            if(game.situations.situationBuffer.queue.Count > 0)
                Debug.LogWarning("[EndSeasonRoutine] This buffer should be empty... otherwise, how can the season end?");

            // The handler replaces game.situationHandler and remains installed after Run finishes.
            SeasonEndHandler handler = new SeasonEndHandler();
            game.situationHandler = handler;
            handler.Initialize(game);

            yield return handler.Run();

            // save state after doing end of season promises:
            SaveManager.Save(game);

            // if we're going to end the season as a normal season transition (i.e., not a special
            // transition with an upgrade), then run the end season screen:
            if (withUpgrade == null)
                yield return SeasonEndScreen.DoRoutine(game, true);
            else
                yield return SeasonEndScreen.DoRoutineWithUpgrade(game, withUpgrade);

            // whether the game exits at Start() twice, or from a face-off, we will always proceed at the
            // same point to the new season:
            game.time.AdvanceSeason();
            game.family.ChargeUpkeep();

            // unpause:
            game.time.SetPaused(false);

            isRunning = false;
        }
    }
}
