/*
 * Drives the confession card and the menus through host commands. NextDeed judges any other
 * situation until an ordinary deed is active, trying at most ten times. The drag test checks that
 * a short drag returns the card without a judgement, while long drags punish or forgive. The
 * back-key test checks that Escape closes only the top screen, and that the modal stack stays
 * uncleared while the leave question is open.
 */
using GARROTIX;
using UnityEngine;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // The screens' rules, through the host's commands: drag zones, the back key's stack, the modal stack.
    public class UiTests
    {
        static RandomSituation NextDeed(Game game)
        {
            for (int i = 0; i < 10; i++)
            {
                if (game.situationHandler.GetActive() is RandomSituation deed)
                    return deed;
                // Judges whatever is not an ordinary deed so the next situation comes.
                StartTests.Judge(game, true);
            }
            Assert.Fail("no deed came");
            return null;
        }

        [Fact]
        public void DragZonesDecidePunishOrForgive()
        {
            var game = GameStart.Run();
            var deed = NextDeed(game);
            // A drag of 60 is too short to judge: the same deed stays active and the card waits
            // for input again.
            Assert.Equal("", Command("drag Card 60"));
            PlayerLoop.Run(2f);
            Assert.Same(deed, game.situationHandler.GetActive());
            Assert.Equal(ConfessionCard.State.WaitingInput, game.confessionary.card.state);

            // A leftward drag of 400 punishes, and a rightward drag of 400 forgives.
            Command("drag Card -400");
            StartTests.WaitForNext(game, deed);
            Assert.Equal(ISituation.Result.Punished, deed.result);

            deed = NextDeed(game);
            Command("drag Card 400");
            StartTests.WaitForNext(game, deed);
            Assert.Equal(ISituation.Result.Forgiven, deed.result);
        }

        [Fact]
        public void BackKeyClosesTheTopScreenFirstAndModalsHoldTheStack()
        {
            var game = GameStart.Run();
            game.tutorials.Complete(Tutorials.Step.ChangeCategoryView);
            Assert.Equal("", Command("tap Clock"));
            Assert.Equal("", Command("tap AchievementsBtn"));
            Assert.NotNull(Find("AchievementsView(Clone)"));

            Command("key Escape");
            PlayerLoop.Run(1f);
            Assert.Null(Find("AchievementsView(Clone)"));
            Assert.NotNull(Find("PauseScreen(Clone)"));
            Command("key Escape");
            PlayerLoop.Run(1f);
            Assert.Null(Find("PauseScreen(Clone)"));

            // With no screen open, Escape asks whether to leave, and that question offers a Stay
            // button.
            Command("key Escape");
            PlayerLoop.Run(1f);
            Assert.NotNull(Find("StayBtn"));
            // WaitUntilCleared is an enumerator. MoveNext returns true while the question is open
            // and false once Stay closes it.
            var cleared = UIModalStack.WaitUntilCleared();
            Assert.True(cleared.MoveNext());
            Command("tap StayBtn");
            PlayerLoop.Run(1f);
            Assert.Null(Find("StayBtn"));
            Assert.False(cleared.MoveNext());
        }
    }
}
