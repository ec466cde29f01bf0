/*
 * Checks a first start and a restart on a saved file. Judge and WaitForNext, which the other test
 * classes also use, press an arrow key on the active situation. They then run quarter-second
 * frames until another situation is active and the card waits for input. JudgeDeed predicts a
 * random deed's effect on the gauges from its modifiers, and its gold from the log entries booked
 * during the judgement.
 */
using System.Linq;
using GARROTIX;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class StartTests
    {
        static int[] Gauges(Game game) => game.sins.categories.Select(c => c.value).ToArray();

        // Judges the card on screen with the arrow key, until the next card waits; returns the situation judged.
        public static ISituation Judge(Game game, bool forgive)
        {
            var situation = game.situationHandler.GetActive();
            PlayerLoop.PressKey(forgive ? KeyCode.RightArrow : KeyCode.LeftArrow);
            WaitForNext(game, situation);
            return situation;
        }

        public static void WaitForNext(Game game, ISituation situation)
        {
            // Gives up without failing after 60 runs of a quarter second, 15 seconds of game time.
            for (int i = 0; i < 60 && (game.situationHandler.GetActive() == situation || game.confessionary.card.state != ConfessionCard.State.WaitingInput); i++)
                PlayerLoop.Run(0.25f);
        }

        // Judges cards until a random deed is judged; checks that the gauges and gold moved by its modifiers.
        static void JudgeDeed(Game game, bool forgive)
        {
            for (int i = 0; i < 10; i++)
            {
                var gauges = Gauges(game);
                // The log length before judging marks where this judgement's entries begin.
                int gold = game.purse.goldCoins, logged = game.purse.GetLastDayLog().Count;
                // Other kinds of card are judged and skipped, up to ten cards in all.
                if (!(Judge(game, forgive) is RandomSituation deed))
                    continue;
                var data = deed.GetSin().data;
                var expected = (int[])gauges.Clone();
                // Each modifier adds its adjusted delta at its category's index. For example,
                // gauges [10,4] with an adjusted +3 on the second category expect [10,7].
                foreach (var mod in data.modifiers)
                    expected[System.Array.IndexOf(game.sins.categories, mod.category)] +=
                        mod.category.ComputeDifficultyAdjustedDelta(forgive ? mod.onForgive : mod.onPunish);
                Assert.Equal(expected, Gauges(game));
                var booked = game.purse.GetLastDayLog().Skip(logged).ToList();
                int goldMod = forgive ? data.forgiveGoldMod : data.punishGoldMod;
                // An entry naming the person with the gold mod appears exactly when that mod is
                // non-zero.
                Assert.Equal(goldMod != 0, booked.Any(t => t.delta == goldMod && t.description == "Confession of " + deed.person.GetFullName()));
                // Other entries may be booked too, so the purse is checked against their sum.
                Assert.Equal(gold + booked.Sum(t => t.delta), game.purse.goldCoins);
                Assert.NotSame(deed, game.situationHandler.GetActive());
                return;
            }
            Assert.Fail("no deed came to be judged");
        }

        [Fact]
        public void FirstRunShowsTheHudAndJudgesDeedsByTheirModifiers()
        {
            var game = GameStart.Run();
            // UnityEngine.Object overloads ==, so a destroyed loading screen also counts as null
            // here, which Assert.Null would not see.
            Assert.True(game.loadingScreen == null);
            string screen = Host.Program.Show();
            Assert.Contains("Coins \"" + game.purse.goldCoins + "\"", screen);
            Assert.Contains("Answers", screen);
            JudgeDeed(game, true);
            JudgeDeed(game, false);
        }

        [Fact]
        public void RestartOnTheSavedFileKeepsDayGoldAndGauges()
        {
            string save = GameStart.NewSaveFolder();
            var game = GameStart.Run(save);
            Judge(game, true);
            Judge(game, false);
            // Saved explicitly so the file holds the state after both judgements.
            SaveManager.Save(game);
            var (day, gold, gauges) = (game.time.day, game.purse.goldCoins, Gauges(game));
            // Each character's JSON keyed by name, so the comparison does not depend on list
            // order.
            var characters = game.storyCharManager.characters.ToDictionary(c => c.name, c => c.ToJSON().ToString());

            // the story characters saved in another order than the game lists them
            game = SaveMenuTests.StartOnSave(save, root =>
            {
                var saved = root["characters"]["characters"];
                var reversed = new JSONArray();
                // Copies the saved array from last to first.
                for (int i = saved.Count - 1; i >= 0; i--)
                    reversed.Add(saved[i]);
                root["characters"]["characters"] = reversed;
            });
            Assert.Equal(day, game.time.day);
            Assert.Equal(gold, game.purse.goldCoins);
            Assert.Equal(gauges, Gauges(game));
            // Characters loaded from the reversed array still match by name.
            Assert.Equal(characters, game.storyCharManager.characters.ToDictionary(c => c.name, c => c.ToJSON().ToString()));
        }
    }
}
