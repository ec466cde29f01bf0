using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace GameTests
{
    // Starts the game as the host does: the scene builder, then frames, on a save folder of the test's own.
    public static class GameStart
    {
        public static string NewSaveFolder()
        {
            // The "N" format is 32 hex digits without hyphens, so every call gets a folder of its
            // own under the temp path. The folders are not removed afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Game Run(string saveFolder = null, float seconds = 6f)
        {
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", saveFolder ?? NewSaveFolder());
            Environment.SetEnvironmentVariable("GAME_SEED", "7");
            PlayerLoop.SceneBuilder = () => Host.Scene.Build();
            Host.Scene.Build();
            // The given number of seconds of frames, six by default, run before the game is
            // returned.
            PlayerLoop.Run(seconds);
            return Game.Get();
        }

        // The game as Run starts it, with the mill fire left out of the Hamlet's deal: it ends the work day wherever it comes.
        public static Game RunWithoutTheMillFire()
        {
            var game = Run();
            game.decks.GetDeck("Hamlet").stories.Find(x => x.name == "MillFire").weight = 0;
            return game;
        }

        // Runs frames until the condition holds, for at most ten real seconds: a web answer comes on a later frame, in real time.
        public static void RunUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Sleep lets real time pass between frames. If the condition never holds, this returns
            // after ten seconds without failing, so the caller has to assert.
            while (!condition() && watch.Elapsed.TotalSeconds < 10) { PlayerLoop.Step(); Thread.Sleep(1); }
        }
    }
}
