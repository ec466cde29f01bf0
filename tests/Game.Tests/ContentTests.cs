/*
 * Plays the game's scripted content through a running game and checks the screen and the game
 * state. Each test starts with GameStart.RunWithoutTheMillFire and then drives the game with key
 * presses, taps and simulated time. Decide judges one card and advances the player loop until the
 * next card waits or the day ends. Raise gives a situation the dealer's instant weight so it is
 * drawn next, and EndDay and Sleep carry the game into the following day. BeginTrials sets up the
 * Bishop's trials that the challenge tests share.
 */
using System.Linq;
using ContentNodes;
using GARROTIX;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // The scripted content played through the game: the tutorial story, a special person, a quest, the challenges.
    public class ContentTests
    {
        /// <summary>
        /// Gives null when Find finds no object or the object has no Text component, so callers can
        /// compare the result with a name without checking for null first.
        /// </summary>
        static string Text(string name) => Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
        static ISituation Active(Game game) => game.situationHandler.GetActive();

        // Judges the card on screen and runs until the next card waits, from the same situation or another.
        static void Decide(Game game, bool forgive)
        {
            PlayerLoop.PressKey(forgive ? KeyCode.RightArrow : KeyCode.LeftArrow);
            // Waits at most 40 steps of 0.1 s (4 s of game time) for the card to leave
            // WaitingInput; if it never does, the second loop stops at once, and Decide returns
            // with the card still waiting.
            for (int i = 0; i < 40 && game.confessionary.card.state == ConfessionCard.State.WaitingInput; i++)
                PlayerLoop.Run(0.1f);
            // Runs at most 60 steps of 0.25 s (15 s) until a card waits again or the day-end view
            // exists; neither loop asserts, so callers check the outcome themselves.
            for (int i = 0; i < 60 && game.confessionary.card.state != ConfessionCard.State.WaitingInput && Find("DayEndView(Clone)") == null; i++)
                PlayerLoop.Run(0.25f);
        }

        // What the dealer holds once a promise or a trigger has raised a situation's weight: it comes next.
        static void Raise(Game game, ISituation.Type type, string deck, string id, string payload = null)
        {
            var sRef = new SituationID { type = type, deckID = deck, id = id, payload = payload };
            // The lookup matches type, deck and id but not the payload; an entry already in the
            // bucket has its weight overridden, so a second Raise for the same situation does not
            // add another entry.
            if (game.situations.bucket.Get(x => x.type == type && x.deckID == deck && x.id == id) != null)
                game.situations.OverrideWeight(sRef, SituationDealer.instantSituationWeight);
            else
                game.situations.AddSituation(sRef, SituationDealer.instantSituationWeight);
        }

        // The work day ends: the day's last card, the end-of-day promises, until the day-end screen.
        static void EndDay(Game game)
        {
            // Up to eight forgiving decisions then play the day's last card and the end-of-day
            // promises; the assert below fails the test if the day-end view still has not
            // appeared.
            game.time.JumpToEndOfWork();
            for (int i = 0; i < 8 && Find("DayEndView(Clone)") == null; i++)
                Decide(game, true);
            Assert.NotNull(Find("DayEndView(Clone)"));
        }

        static void Sleep(Game game)
        {
            // Runs steps of 0.5 s, at most 40 (20 s), until the day counter changes; the assert
            // then requires that exactly one day has passed.
            int day = game.time.day;
            Command("tap SleepBtn");
            for (int i = 0; i < 40 && game.time.day == day; i++)
                PlayerLoop.Run(0.5f);
            Assert.Equal(day + 1, game.time.day);
        }

        [Fact]
        public void FirstRunPlaysTheTutorialStory()
        {
            var game = GameStart.RunWithoutTheMillFire();
            var jack = Assert.IsType<StorySituation>(Active(game));
            Assert.Equal(("Jack of Spades", "First"), (jack.GetID(), jack.story.data.currentStage));
            Assert.Equal("Jack of Spades", Text("Name"));
            // Kept so the next check can show that the first decision moved the Jack's story on to
            // a new paragraph without switching to another situation.
            string first = Text("Paragraph(Clone)");
            Decide(game, true);
            Assert.Same(jack, Active(game));
            Assert.NotEqual(first, Text("Paragraph(Clone)"));
            Decide(game, true);
            Assert.True(jack.story.data.completed);
            Assert.NotSame(jack, Active(game));

            // With the clock at the end of work, a single decision hands control to the
            // DayEndPromiseHandler, whose first card is the Jack's FirstDayEnd stage.
            game.time.JumpToEndOfWork();
            Decide(game, true);
            Assert.IsType<DayEndPromiseHandler>(game.situationHandler);
            Assert.Equal(("Jack of Spades", "FirstDayEnd"), (Active(game).GetID(), jack.story.data.currentStage));
            Decide(game, true);
            Assert.Equal("WifeTutorial", Active(game).GetID());
            Assert.Equal("Maria, your wife", Text("Name"));
            // Read before Maria's two cards, so the +5 can be checked on the purse and also as a
            // logged transaction of the last day.
            int gold = game.purse.goldCoins;
            Decide(game, true);
            Decide(game, true);
            Assert.Equal(gold + 5, game.purse.goldCoins);
            Assert.Contains(game.purse.GetLastDayLog(), t => t.description == "Maria's savings" && t.delta == 5);
            Assert.True(game.decks.GetStoryById("WifeTutorial", "Tutorial").completed);
            Assert.NotNull(Find("DayEndView(Clone)"));
            Sleep(game);
        }

        [Fact]
        public void TheJacksConfessionCompletesTheFirstQuestAndUnlocksTheHamlet()
        {
            var game = GameStart.RunWithoutTheMillFire();
            Assert.Equal("A Hamlet by the Ford", game.missions.GetCurrentQuest().title);
            Assert.False(game.decks.GetDeck("Hamlet").isInUse);
            // The Jack's two opening decisions complete the first quest: the Hamlet deck comes
            // into use, a random person from that deck joins the confessions, and the current
            // quest moves on.
            Decide(game, true);
            Decide(game, true);
            Assert.True(game.decks.GetDeck("Hamlet").isInUse);
            Assert.NotNull(game.decks.confessions.random.Find(p => (p as RandomPerson)?.data.deck == "Hamlet"));
            Assert.Equal("The Crooked Tankard", game.missions.GetCurrentQuest().title);

            // a quest line reset, then forced through from its start
            var line = game.missions.quests[0];
            line.Reset();
            line.ForceComplete();
            // After Reset, ForceComplete must carry the line all the way from its start to its end
            // node.
            Assert.Same(line.end, line.current);
        }

        [Fact]
        public void TheKillerTakesCoinsOrPromisesToReturn()
        {
            var game = GameStart.RunWithoutTheMillFire();
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            game.decks.UnlockDeck("Town");
            Decide(game, true);
            Decide(game, true);
            // his own trigger: an angry and greedy flock raises his weight after each confession (the draw is random)
            for (int i = 0; i < 40 && Active(game).GetID() != "Killer"; i++)
            {
                game.sins.GetCategoryByType(DeadlySin.Anger).Set(80);
                game.sins.GetCategoryByType(DeadlySin.Avarice).Set(80);
                // AddTransaction takes a change, not a total, so 10 minus the balance sets the
                // purse to exactly 10 each round; for example, 7 gold gives a +3 entry.
                game.purse.AddTransaction("Alms", 10 - game.purse.goldCoins);
                Decide(game, false);
            }
            Assert.Equal(("Killer", "Mr. Jason"), (Active(game).GetID(), Text("Name")));
            Assert.StartsWith("Your flock is angry", Text("Paragraph(Clone)"));
            // Leaves exactly 5 gold, the sum Mr. Jason is expected to take, so the purse ends at 0
            // after his card.
            game.purse.AddTransaction("Alms", 5 - game.purse.goldCoins);
            // Raised again so that his next card, the one for empty pockets, comes straight after
            // this one.
            Raise(game, ISituation.Type.Scripted, "Town", "Killer");
            Decide(game, true);
            Assert.Equal(0, game.purse.goldCoins);
            Assert.Contains(game.purse.GetLastDayLog(), t => t.description == "Paid Mr. Jason" && t.delta == -5);

            Assert.Equal("Killer", Active(game).GetID());
            Assert.StartsWith("Empty pockets", Text("Paragraph(Clone)"));
            Decide(game, true);
            var promises = game.situations.promises.ToJSON()["list"].AsArray;
            // Single fails unless exactly one promise in the list belongs to the Killer; it must
            // be a Day promise with one day left.
            var promise = Enumerable.Range(0, promises.Count).Select(i => promises[i]).Single(p => (string)p["situation"]["id"] == "Killer");
            Assert.Equal(((int)IPromise.Type.Day, 1), (promise["type"].AsInt, promise["daysRemaining"].AsInt));
        }

        [Fact]
        public void TheJesterTakesThePriestToTheCircus()
        {
            var game = GameStart.RunWithoutTheMillFire();
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            Decide(game, true);
            Decide(game, true);
            Raise(game, ISituation.Type.Scripted, "Tutorial", "travellingCircus");
            // Gives up after five decisions if the jester's card never shows; the decision after
            // his card ends the run, and 5 s of play lets the ending screen appear.
            for (int i = 0; i < 5 && Text("Name") != "Pip the Jester"; i++)
                Decide(game, true);
            Decide(game, true);
            PlayerLoop.Run(5f);
            Assert.Contains("Reason \"" + game.endings.Get("The Travelling Circus") + "\"", Show());
            // The ending must also be the last entry in the time history.
            Assert.Equal("The Travelling Circus", game.time.history.entries.Last().endingID);
        }

        [Fact]
        public void ASecondPriestMeetsTheJacksNewGameCardAndNoWifesTutorial()
        {
            var game = GameStart.RunWithoutTheMillFire();
            Decide(game, true); // the Jack's opening: his card, then the deed he confesses
            Decide(game, true);
            EndDay(game); // Maria's tutorial comes before the evening
            Sleep(game);
            // Key D, Continue and New Game, each followed by some seconds of play, start the new
            // game within the same process.
            Command("key D");
            PlayerLoop.Run(3f);
            Command("tap ContinueBtn");
            PlayerLoop.Run(3f);
            Command("tap NewGameBtn");
            PlayerLoop.Run(6f);
            var jack = Assert.IsType<StorySituation>(Active(game));
            Assert.Equal(("Jack of Spades", "NewGame"), (jack.GetID(), jack.story.data.currentStage));
            Assert.StartsWith("Another collar, another priest.", Find("Paragraph(Clone)").GetComponent<UnityEngine.UI.Text>().text);
            // Maria's tutorial must not be named anywhere in the new game's promises.
            Assert.DoesNotContain("WifeTutorial", game.situations.promises.ToJSON().ToString());
        }

        // The Bishop's trials begun, up to their first, the confession challenge: five of the next seven forgiven
        // (the challenge's situation raised to come next).
        static (LORNEREX.Story, ConfessionChallenge) BeginTrials(Game game)
        {
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            game.decks.UnlockDeck("Church");
            game.decks.UnlockDeck("Chloroform");
            Raise(game, ISituation.Type.Story, "Church", "BishopsTrials");
            Decide(game, true);
            // These two decisions play the Jack's opening, after which the raised trials story
            // must be the active situation.
            Decide(game, true);
            var trials = Assert.IsType<StorySituation>(Active(game)).story.data;
            Assert.Equal("BishopsTrials", trials.name);
            // One more decision begins the trials, which must start exactly one confession
            // challenge; its situation is raised by challenge id with no payload.
            Decide(game, true);
            var confession = Assert.Single(game.challenges.activeConfessionChallenges);
            Raise(game, ISituation.Type.Challenge, confession.id, null);
            return (trials, confession);
        }

        [Fact]
        public void AConfessionChallengeFailsOnceItCanNoLongerBeMet()
        {
            var game = GameStart.RunWithoutTheMillFire();
            var (trials, confession) = BeginTrials(game);
            for (int i = 0; i < 4 && confession.punishment < 2; i++)
                Decide(game, false);
            Assert.False(confession.isFinished); // the five left forgiven would still meet it
            // A third punishment leaves at most four of the seven forgiven, fewer than five, so
            // the challenge ends failed and the story moves to its second trial without setting
            // passed.
            Decide(game, false);
            Assert.True(confession.isFinished);
            Assert.Equal((0, 3), (confession.forgiveness, confession.punishment));
            Assert.Null(trials.evaluator.GetVariable("passed"));
            Assert.StartsWith("Second trial", ((CardNode)trials.stage.current).GetLine());
        }

        [Fact]
        public void AConfessionChallengeWithTwoTargetsFailsOnceTheSmallerIsOutOfReach()
        {
            var game = GameStart.RunWithoutTheMillFire();
            var (trials, confession) = BeginTrials(game);
            confession.node.punishRequirement = 2; // five of the seven forgiven and two punished
            // When everything is forgiven, six forgiven leave only one card of the seven, too few
            // for two punishments, so the challenge ends failed at 6 forgiven and 0 punished.
            for (int i = 0; i < 12 && confession.forgiveness < 6 && !confession.isFinished; i++)
                Decide(game, true);
            Assert.True(confession.isFinished);
            Assert.Equal((6, 0), (confession.forgiveness, confession.punishment));
            Assert.Null(trials.evaluator.GetVariable("passed"));
        }

        [Fact]
        public void AChallengeCardStillInTheDaysDrawIsNotDealtAfterTheResult()
        {
            var game = GameStart.RunWithoutTheMillFire();
            var (trials, confession) = BeginTrials(game);
            // Stops at four forgiven, one short of the five needed, so the refilled draw below
            // still holds challenge cards when the result comes.
            for (int i = 0; i < 8 && confession.forgiveness < 4; i++)
                Decide(game, true);
            game.situations.situationBuffer.Replenish(); // the day's draw holds challenge cards
            for (int i = 0; i < 8 && !confession.isFinished; i++)
                Decide(game, true);
            for (int i = 0; i < 3; i++)
            {
                Assert.IsNotType<ChallengeSituation>(Active(game));
                Decide(game, true);
            }
            Assert.Equal((5, 0), (confession.forgiveness, confession.punishment));
            // The pass is counted once, and exactly one category cap must then be active.
            Assert.Equal(1, (int)trials.evaluator.GetVariable("passed").getArgumentValue());
            Assert.Single(game.challenges.categoryCaps);
        }

        [Fact]
        public void TheBishopsTrialsChallengesSucceedOrFail()
        {
            var game = GameStart.RunWithoutTheMillFire();
            var (trials, confession) = BeginTrials(game);
            // Throws if the variable is not set yet, because GetVariable then returns null before
            // getArgumentValue is called.
            int Passed() => (int)trials.evaluator.GetVariable("passed").getArgumentValue();
            for (int i = 0; i < 8 && !confession.isFinished; i++)
                Decide(game, true);
            Assert.True(confession.isFinished);
            Assert.Equal((5, 0), (confession.forgiveness, confession.punishment));
            Assert.Equal(1, Passed());
            Assert.Same(trials, Assert.IsType<StorySituation>(Active(game)).story.data);

            // category cap: wrath kept below 70 for a day, and it rises above
            Decide(game, true);
            Assert.Single(game.challenges.categoryCaps);
            // Wrath at 75 breaks the below-70 cap and removes it at once; passed staying at 1
            // shows that the broken cap is not counted.
            game.sins.GetCategoryByType(DeadlySin.Anger).Set(75);
            Assert.Empty(game.challenges.categoryCaps);
            Decide(game, true);
            Assert.Same(trials, Assert.IsType<StorySituation>(Active(game)).story.data);
            Assert.Equal(1, Passed());

            // pre-emption: the whisper is heard in the tavern and stopped with the apothecary's draught
            Decide(game, true);
            // Exactly one pre-emption must be active; its message is the whisper text the tavern
            // view is searched for later.
            var whisper = Assert.Single(game.challenges.preemptions).GetMessage();
            Raise(game, ISituation.Type.Story, "Chloroform", "Salesman", "Initial");
            Decide(game, true);
            Assert.Equal("Salesman", Active(game).GetID());
            Decide(game, true);
            // Three decisions buy from the salesman, after which the purse must hold five
            // chloroform.
            Decide(game, true);
            Assert.Equal(5, game.purse.chloroform);
            EndDay(game);
            Command("tap TavernBtn");
            PlayerLoop.Run(1f);
            // Picks the one whisper view whose text matches that whisper; Single fails if none or
            // several match.
            var view = Find("TavernView(Clone)").GetComponent<TavernView>().whisperContainer.Cast<Transform>()
                .Select(t => t.GetComponent<TavernWhisperView>()).Single(w => w.whisper.text == whisper);
            PointerInput.Click(view.startPreemptionBtn.gameObject);
            PointerInput.Click(view.questionParent.transform.Find("ConfirmBtn").gameObject);
            // Starting and confirming the pre-emption removes it and spends one chloroform, taking
            // the purse from 5 to 4.
            Assert.Empty(game.challenges.preemptions);
            Assert.Equal(4, game.purse.chloroform);
            // the success branch waits for the story's next visit (raised to come next), where it counts the pass
            Assert.Equal("passed", Assert.IsType<OperationNodes.CounterNode>(trials.stage.current).counterName);
            Assert.Equal(SituationDealer.instantSituationWeight, game.situations.bucket.GetWeight(x => x.id == "BishopsTrials"));
            // A fresh situation is created and pre-warmed instead of waiting for the dealer; this
            // runs the counter node and raises passed from 1 to 2.
            var visit = (StorySituation)game.situations.CreateSituation(new SituationID { type = ISituation.Type.Story, deckID = "Church", id = "BishopsTrials" });
            visit.PreWarm();
            Assert.Equal(2, Passed());
            Assert.StartsWith("You passed 2 of the three trials", ((CardNode)trials.stage.current).GetLine());
            // Leaves the tavern and sleeps, which checks that the day can still end after the
            // pre-emption.
            Command("tap ExitBtn");
            Sleep(game);
        }
    }
}
