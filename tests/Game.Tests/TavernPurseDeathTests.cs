/*
 * Plays whole days through the host's text commands and PlayerLoop, then reads the shown view tree
 * with Find and Show to check the tavern, the purse's ledger, endings and the main menu. Play is
 * the shared driver. On each step it taps whichever continue button is on screen, or else judges
 * the waiting card. It then advances two seconds of game time. It stops when the given condition
 * holds or after 150 steps. The field n carries the forgive-or-punish alternation across calls
 * within one test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GARROTIX;
using UnityEngine;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // The tavern, the purse and death, played through the host's commands.
    public class TavernPurseDeathTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this counter starts at zero in each test
        /// and carries on across that test's calls to Play.
        /// </summary>
        int n;

        // Plays on until done: passes popups, season pages and nights; judges each card (special people punished,
        // a deed with alms forgiven when the purse can pay them, other deeds alternately); with dayEnd the clock runs out before each judgement.
        void Play(Game game, Func<bool> done, bool dayEnd = false)
        {
            // After 150 steps Play returns even if the condition never came, and the test's
            // asserts then fail instead of looping forever.
            for (int i = 0; i < 150 && !done(); i++)
            {
                // The first button found in this order wins, so Next is tapped before Continue,
                // and Continue before Sleep.
                var next = new[] { "NextBtn", "ContinueBtn", "SleepBtn" }.FirstOrDefault(b => Find(b) != null);
                var active = game.situationHandler.GetActive();
                if (next != null)
                    Command("tap " + next);
                else if (game.confessionary.card.state == ConfessionCard.State.WaitingInput)
                {
                    if (dayEnd)
                        PlayerLoop.Run(160f);
                    // forgiveGoldMod is negated to get the alms. For example, a mod of -3 gives
                    // alms of 3, which counts when the purse holds at least 3 gold. Because of
                    // short-circuiting, n advances only when a deed fails the alms test, and the
                    // even counts pass true.
                    StartTests.Judge(game, active is StorySituation || active is CharacterSituation
                        || active is RandomSituation r && (-r.GetSin().data.forgiveGoldMod is int alms && alms > 0 && alms <= game.purse.goldCoins || n++ % 2 == 0));
                }
                PlayerLoop.Run(2f);
            }
        }

        /// <summary>
        /// Used as Play's stop condition to reach the end of a work day.
        /// </summary>
        static bool DayEnd() => Find("DayEndView(Clone)") != null;

        [Fact]
        public void TavernShowsWhispersAndChloroformPreemptsADeed()
        {
            var game = GameStart.Run();
            // An empty reply from Command is what these tests treat as success.
            Play(game, DayEnd, dayEnd: true);
            Assert.Equal("", Command("tap TavernBtn"));
            // Whispers without a message are left out, since they give no text to look for on
            // screen.
            var whispers = IWhisper.FetchWhispers(game).Select(w => w.GetMessage()).Where(m => !string.IsNullOrEmpty(m)).ToList();
            Assert.NotEmpty(whispers);
            Assert.All(whispers, w => Assert.Contains("Text \"" + w + "\"", Show()));
            // No preempt offer appears while no chloroform is owned.
            Assert.Null(Find("PreemptBtn"));
            Command("tap ExitBtn");

            // The first visit brings the apothecary: his draught bought, the tavern offers to use it.
            Play(game, () => game.purse.chloroform > 0);
            // The draught brings 5 doses, and the preempt below uses one, leaving 4.
            Assert.Equal(5, game.purse.chloroform);
            Play(game, DayEnd, dayEnd: true);
            Command("tap TavernBtn");
            // The queue size is taken before preempting, so the removal of exactly one situation
            // can be checked.
            var queue = game.situations.situationBuffer.queue;
            int count = queue.Count;
            string whisper = Find("Whisper(Clone)/Bubble/Text").GetComponent<UnityEngine.UI.Text>().text;
            // Preempting first asks a question, and the confirm tap carries it out.
            Assert.Equal("", Command("tap Whisper(Clone)/TakeAction/PreemptBtn"));
            Assert.Equal("", Command("tap Whisper(Clone)/Question/ConfirmBtn"));
            Assert.Equal(4, game.purse.chloroform);
            Assert.Equal(count - 1, queue.Count);
            // The preempted deed is the one whose tavern whisper was shown, and it is now neither
            // queued nor on screen.
            Assert.DoesNotContain(queue, s => s is RandomSituation r && r.GetTavernWhisper() == whisper);
            Assert.DoesNotContain("\"" + whisper + "\"", Show());
            Assert.Contains("Number \"4\"", Show());
            Command("tap ExitBtn");
            Command("tap SleepBtn");
            PlayerLoop.Run(5f);
        }

        [Fact]
        public void PurseBooksAlmsBribesAndSubscriptionsAndPovertyEndsTheRun()
        {
            var game = GameStart.Run();
            // Sums the deltas of the last day's transactions in one category. Alms are paid out,
            // so their sum is negative; bribes are taken in, so theirs is positive.
            Func<string, int> booked = kind => game.purse.GetLastDayLog().Where(t => t.category == kind).Sum(t => t.delta);
            Func<bool> both = () => booked("Alms") < 0 && booked("Bribe") > 0;
            // Plays up to ten days until one day holds both kinds, then opens the ledger. The loop
            // stops once the ledger is showing.
            for (int day = 0; day < 10 && Find("Ledger(Clone)") == null; day++)
            {
                Play(game, both);
                Play(game, DayEnd, dayEnd: true);
                if (both())
                    Command("tap LedgerBtn");
            }
            foreach (var kind in new[] { "Alms", "Bribe" })
                Assert.Matches("Name \"" + kind + "\"\\s+Amount\\s+Number \"" + (booked(kind) > 0 ? "\\+" : "") + booked(kind) + "\"", Show());
            // The End line's amount must equal the gold in the purse now.
            Assert.Matches("End\\s+Name \"[^\"]*\"\\s+Amount\\s+Number \"" + game.purse.goldCoins + "\"", Show());
            Command("tap Ledger(Clone)/ContinueBtn");

            // A subscription (as a script's event adds it) is charged each morning; three days in debt end the run.
            game.OnEvent(new ContentNodes.SubscriptionEvent(new RecurrentTransaction
                { name = "Tithe", delta = -1000, type = RecurrentTransaction.PeriodType.Days, period = 1 }));
            // Plays until a day's log holds the Tithe charge.
            Play(game, () => game.purse.GetLastDayLog().Any(t => t.description == "Tithe"));
            Assert.Contains(game.purse.GetLastDayLog(), t => t.description == "Tithe" && t.delta == -1000);

            // With 1000 owed each day the purse stays in debt, so days are played until the end
            // screen appears.
            Play(game, () => Find("EndGameScreen(Clone)") != null, dayEnd: true);
            Assert.Contains("Reason \"" + game.endings.Get("Poverty") + "\"", Show());
            PlayerLoop.Run(5f);
            // The ending is also stored in the last history entry.
            Assert.Equal("Poverty", game.time.history.entries.Last().endingID);
            Command("tap ContinueBtn");
            PlayerLoop.Run(2f);
        }

        [Fact]
        public void ADeedPunishedWithTheStakeTakesTheRestOfTheWorkDay()
        {
            var game = GameStart.Run();
            Play(game, () => game.situationHandler.GetActive() is RandomSituation);
            // Takes the punish interrupts of the Church deck's one sin that has any, and gives
            // them to the current deed.
            var stake = game.decks.GetDeck("Church").singularSins.Single(s => s.punishInterrupts.Count > 0).punishInterrupts;
            ((RandomSituation)game.situationHandler.GetActive()).GetSin().data.punishInterrupts.AddRange(stake);
            // The deed is judged inside work time and before its end, so reaching the end of work
            // below can come only from the stake.
            Assert.True(game.time.InWorkTime() && !game.time.IsAtEndOfWork());
            // The left arrow punishes, which sets off the added interrupts.
            Command("key LeftArrow");
            PlayerLoop.Run(3f);
            Assert.Contains("Content \"" + game.strings.GetString("burn_on_stake") + "\"", Show());
            // The clock is moved to the end of work and paused until the popup is dismissed.
            Assert.True(game.time.IsAtEndOfWork() && game.time.isPaused);
            Command("tap BurnOnStakePopup(Clone)/ContinueBtn");
            Play(game, DayEnd);
            // Still day 1: the stake cut the work day short without skipping a day.
            Assert.Equal(1, game.time.day);
            Command("tap SleepBtn");
            PlayerLoop.Run(10f);
        }

        [Fact]
        public void AGaugeAtItsExtremeEndsThePriesthoodAndANewPriestStarts()
        {
            var game = GameStart.Run();
            Play(game, () => game.situationHandler.GetActive() is RandomSituation);
            var deed = (RandomSituation)game.situationHandler.GetActive();
            // Picks a gauge that forgiving this deed raises.
            var category = deed.GetSin().data.modifiers.First(m => m.onForgive > 0).category;
            string ending = category.endingSin, priest = game.time.currentTry.displayName;
            // The limit comes from the bonuses. With the gauge set one below it, this deed's
            // forgive raise brings the gauge to its limit.
            int limit = game.bonuses.GetDeadlySinLimit(category.id, CategoryExtreme.Sin);
            category.Set(limit - 1);
            // The right arrow forgives.
            Command("key RightArrow");
            PlayerLoop.Run(5f);
            Assert.Contains("Reason \"" + game.endings.Get(ending) + "\"", Show());

            // The ending is recorded with its reward, and the priest rests in the graveyard of the main menu.
            Assert.Equal(1, game.endings.endings[ending].timesOccured);
            // The ending's reward raises this same gauge's limit.
            Assert.True(game.bonuses.GetDeadlySinLimit(category.id, CategoryExtreme.Sin) > limit);
            Assert.Equal("", Command("tap ContinueBtn"));
            PlayerLoop.Run(2f);
            // The first stone names the priest who just ended, and its reason contains the
            // ending's short text.
            Assert.Matches("Stone1 \\(button\\)\\s+Name \"" + Regex.Escape(priest) + "\"\\s+Reason \"[^\"]*" + Regex.Escape(game.endings.GetShort(ending)) + "\"", Show());
            Assert.Equal("", Command("tap Stone1"));
            Assert.NotNull(Find("TombstoneView(Clone)/Container/Stone1(Clone)"));
            Command("tap TombstoneView(Clone)/CloseBtn");
            PlayerLoop.Run(1f);
            Assert.Null(Find("TombstoneView(Clone)"));

            Assert.Equal("", Command("tap NewGameBtn"));
            PlayerLoop.Run(6f);
            Assert.Null(Find("MainMenu(Clone)"));
            // The history holds only the ended priest, which is not the new current try.
            Assert.NotSame(Assert.Single(game.time.history.entries), game.time.currentTry);
            // Every gauge starts again at 50 for the new priest.
            Assert.All(game.sins.categories, c => Assert.Equal(50, c.value));
            Assert.Equal(ConfessionCard.State.WaitingInput, game.confessionary.card.state);
        }
    }
}
