/*
 * Plays the game through the host's input commands and frame runner, then checks game state and
 * the texts of screens found by path. Each test starts a fresh game on its own save folder. Cards
 * are judged through StartTests.Judge, which presses an arrow key and runs frames until the next
 * card waits. Screens are reached by tapping buttons and running enough seconds for them to open
 * or close. Later checks depend on the screens that earlier steps opened, so the order of steps
 * matters.
 */
using System.Collections.Generic;
using System.Linq;
using GARROTIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // Through the host's commands: confessions, the work day and its evening, the season's end.
    public class DayAndSeasonTests
    {
        /// <summary>
        /// Gauge values in category order, so two snapshots compare element by element.
        /// </summary>
        static int[] Gauges(Game game) => game.sins.categories.Select(c => c.value).ToArray();
        /// <summary>
        /// Fails with the whole screen dump when the path is not found, rather than with a null
        /// dereference.
        /// </summary>
        static string TextOf(string path) => (Find(path) ?? throw new System.Exception("no " + path + " in\n" + Show())).GetComponent<Text>().text;

        /// <summary>
        /// Empty output means the tap landed. The frames after it let the tapped screen open or
        /// close.
        /// </summary>
        static void Tap(string name, float seconds = 1.5f)
        {
            Assert.Equal("", Command("tap " + name));
            PlayerLoop.Run(seconds);
        }

        [Fact]
        public void StoryCharacterAndRandomConfessionsMoveGaugesGoldAndSeasonStats()
        {
            var game = GameStart.Run();
            var judged = new HashSet<string>();
            // Even steps forgive and odd steps punish. The loop stops once four kinds are seen, or
            // after 30 cards.
            for (int i = 0; i < 30 && judged.Count < 4; i++)
            {
                var gauges = Gauges(game);
                bool forgive = i % 2 == 0;
                var s = StartTests.Judge(game, forgive);
                // Story cards are only counted; their result is not checked here.
                if (s.type == ISituation.Type.Story)
                {
                    judged.Add("Story");
                    continue;
                }
                Assert.Equal(forgive ? ISituation.Result.Forgiven : ISituation.Result.Punished, s.result);
                Assert.NotEqual(gauges, Gauges(game));
                // Random deeds are recorded per side, so both forgive and punish must be seen.
                // Character cards count as one kind whichever side is chosen.
                judged.Add(s.type == ISituation.Type.Character ? "Character" : s.type + (forgive ? " right" : " left"));
            }
            Assert.Equal(new[] { "Character", "Random left", "Random right", "Story" }, judged.OrderBy(x => x));
            Assert.True(game.seasonStats.peopleForgiven > 0 && game.seasonStats.peoplePunished > 0 && game.seasonStats.storiesPlayed > 0);
            Assert.Equal(game.seasonStats.peopleForgiven + game.seasonStats.peoplePunished, game.seasonStats.peopleConfessed);
            Assert.NotEqual(5, game.purse.goldCoins);
        }

        [Fact]
        public void TheWorkDayEndsIntoTheEveningScreensAndTheNightChargesUpkeep()
        {
            var game = GameStart.Run();
            // Forty seconds of frames move the clock past nine while the work day runs.
            PlayerLoop.Run(40f);
            Assert.True(game.time.hours > 9 && game.time.InWorkTime() && !game.time.isPaused);

            // the mill fire (a Hamlet story) ends the work day early with the day-ending popup
            StartTests.Judge(game, true);
            StartTests.Judge(game, true);
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            // With the instant weight, judging the current card makes MillFire the next active
            // situation.
            game.situations.AddSituation(new SituationID { type = ISituation.Type.Story, deckID = "Hamlet", id = "MillFire" }, SituationDealer.instantSituationWeight);
            StartTests.Judge(game, true);
            Assert.Equal("MillFire", game.situationHandler.GetActive().GetID());
            // Forgiving the mill fire opens the day-ending popup.
            Command("key RightArrow");
            PlayerLoop.Run(3f);
            // The popup shows the mill_fire string, and the clock stops, paused, at the end of
            // work.
            Assert.Equal(game.strings.GetString("mill_fire"), TextOf("DayEndingPopup(Clone)/Content"));
            Assert.True(game.time.IsAtEndOfWork() && game.time.isPaused);
            Tap("ContinueBtn", 2f);
            Assert.Null(Find("DayEndingPopup(Clone)"));
            // Remaining cards are forgiven, at most 20, until the evening view opens.
            for (int i = 0; i < 20 && Find("DayEndView(Clone)") == null; i++)
            {
                Command("key RightArrow");
                PlayerLoop.Run(3f);
            }
            Assert.NotNull(Find("DayEndView(Clone)"));

            Tap("LedgerBtn");
            // The ledger's closing amount matches the purse.
            Assert.Equal(game.purse.goldCoins.ToString(), TextOf("Ledger(Clone)/Scroll/Rows/End/Amount/Number"));
            Tap("ContinueBtn");
            Assert.Null(Find("Ledger(Clone)"));

            Tap("FamilyBtn");
            // Read before any toggling. One Allowance tap shows a cost of 0; a second tap brings
            // back the negated upkeep.
            int upkeep = game.family.ComputeUpkeep();
            Assert.True(upkeep > 0);
            Tap("Allowance");
            Assert.Equal("0", TextOf("FamilyView(Clone)/Upkeep/Cost"));
            Tap("Allowance");
            Assert.Equal("-" + upkeep, TextOf("FamilyView(Clone)/Upkeep/Cost"));
            // an entry set to another member, with another allowance, leaves the allowance of the one it showed
            var son = game.family.members[1];
            son.hasAllowance = false;
            Find("FamilyView(Clone)").GetComponentInChildren<FamilyViewEntry>().Set(son);
            // The first member keeps his allowance after the entry is re-set to the son.
            Assert.True(game.family.members[0].hasAllowance);
            Assert.False(son.hasAllowance);
            Tap("CloseBtn");

            // Each evening screen opens from its button and closes from its own button; the Tavern
            // closes through ExitBtn.
            foreach (var (button, screen, close) in new[] { ("ParishBtn", "ParishView(Clone)", "CloseBtn"), ("TavernBtn", "TavernView(Clone)", "ExitBtn"), ("MissionBtn", "MissionView(Clone)", "CloseBtn") })
            {
                Tap(button);
                Assert.NotNull(Find(screen));
                Tap(close);
                Assert.Null(Find(screen));
            }
            Assert.NotNull(Find("TavernBtn"));

            // Gold before sleeping, checked against the night's log below.
            int gold = game.purse.goldCoins;
            Tap("SleepBtn", 1f);
            Assert.NotNull(Find("NightPassingTransition(Clone)"));
            // Ten seconds let the night transition finish and day 2 start.
            PlayerLoop.Run(10f);
            Assert.Null(Find("DayEndView(Clone)"));
            Assert.Equal(2, game.time.day);
            var log = game.purse.GetLastDayLog();
            Assert.Contains(log, t => t.description == "Family upkeep" && t.delta == -upkeep);
            // Every log entry after the first is added to the gold before sleep. For example, 30
            // gold with later entries of -12 and +4 must leave 22.
            Assert.Equal(gold + log.Skip(1).Sum(t => t.delta), game.purse.goldCoins);
            Assert.False(game.time.isPaused);
        }

        [Fact]
        public void TheSeasonPoolEndsTheSeasonWithStatsGrowthAndNextSeasonPages()
        {
            // Without the mill fire, the work day is not cut short while the pool is emptied.
            var game = GameStart.RunWithoutTheMillFire();
            // Alternates sides, at most 60 cards, until the season's stats screen opens.
            for (int i = 0; i < 60 && Find("SeasonStats(Clone)") == null; i++)
            {
                Command(i % 2 == 0 ? "key RightArrow" : "key LeftArrow");
                PlayerLoop.Run(3f);
            }
            Assert.True(game.decks.confessions.IsCompleted());
            Assert.Equal(game.seasonStats.peopleConfessed.ToString(), TextOf("SeasonStats(Clone)/Confessed/Number"));
            int gold = game.purse.goldCoins, debtDays = game.purse.consecutiveDebtDays;
            game.purse.AddTransaction("Alms", -10 - gold); // the season ends in debt: its days in debt were counted at the day's end
            Tap("NextBtn", 3f);
            Assert.NotNull(Find("NextSeason(Clone)"));
            Tap("NextBtn", 3f);
            Assert.Null(Find("EndSeasonScreen(Clone)"));
            // After the first season ends, the season reads 1 and the day is back to 1.
            Assert.Equal((1, 1), (game.time.season, game.time.day));
            // Switching seasons leaves the debt-day count unchanged, even with the purse at -10.
            Assert.Equal(debtDays, game.purse.consecutiveDebtDays);
            // The alms are returned, so gold is back to what it was.
            game.purse.AddTransaction("Alms", 10 + gold);
            Assert.False(game.decks.confessions.IsCompleted());
            Assert.Equal(0, game.seasonStats.peopleConfessed);

            // the tutorial's quest unlocks the Tavern, a growth deck: the parish grows at once.
            Assert.False(game.decks.GetDeck("Tavern").isInUse);
            // Keeps forgiving until the growth screen appears.
            for (int i = 0; i < 20 && Find("ParishGrowth(Clone)") == null; i++)
            {
                Command("key RightArrow");
                PlayerLoop.Run(3f);
            }
            Assert.True(game.decks.GetDeck("Tavern").isInUse);
            Assert.Equal(game.decks.GetDeck("Tavern").unlockMessage, TextOf("ParishGrowth(Clone)/UpgradeText"));
            // Three NextBtn taps pass the screens into season 2.
            for (int i = 0; i < 3; i++)
                Tap("NextBtn", 3f);
            Assert.Equal(2, game.time.season);

            // The confessionary still wears the house skin before the church grows.
            Assert.Equal("HouseSkin(Clone)", game.confessionary.skinParent.GetChild(0).name);
            // the apothecary's offer (raised to come next) completes the Church's quest: the parish grows into a church
            game.situations.AddSituation(new SituationID { type = ISituation.Type.Story, deckID = "Chloroform", id = "Salesman" }, SituationDealer.instantSituationWeight);
            for (int i = 0; i < 10 && Find("ParishGrowth(Clone)") == null; i++)
            {
                // Scripted situations get the left arrow; every other card is forgiven.
                Command(game.situationHandler.GetActive() is ScriptedSituation ? "key LeftArrow" : "key RightArrow"); // the jester is sent away
                PlayerLoop.Run(3f);
            }
            Assert.True(game.decks.GetDeck("Church").isInUse);
            // Two more seconds before the skin check, so the church skin has replaced the house
            // one.
            PlayerLoop.Run(2f);
            Assert.Equal("ChurchSkin(Clone)", game.confessionary.skinParent.GetChild(0).name);
            for (int i = 0; i < 3; i++)
                Tap("NextBtn", 3f);
            Assert.Equal(3, game.time.season);
            Assert.NotNull(game.situationHandler.GetActive());

            // the end-season cheat on a deed completes the pool in any season
            for (int i = 0; i < 10 && !(game.situationHandler.GetActive() is RandomSituation); i++)
                StartTests.Judge(game, true);
            // The R key is the end-season cheat.
            Command("key R");
            Assert.True(game.decks.confessions.IsCompleted());
        }
    }
}
