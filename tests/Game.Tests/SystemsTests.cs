/*
 * Builds a fresh game for each test with GameStart.Run and checks the game rules directly on its
 * objects, not through the screen. Person and Deed make the inputs: Person builds a male person
 * with a chosen profession and wealth, and Deed parses a one-row sin table in CSV form, so each
 * test sets only the profession chain, season and gender it needs. The tests then drive dealing,
 * difficulty, family upkeep, promises, sin streams and save versions, and assert on the values
 * that result.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GARROTIX;
using SimpleJSON;
using SOLDANO;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // The rules under the confessions: who may confess a deed, difficulty, family, promises, save versions.
    public class SystemsTests
    {
        static RandomPerson Person(string profession, IPerson.Wealth wealth)
        {
            // CreateInstance is used because RandomPerson is a ScriptableObject, which Unity does
            // not let code construct with new.
            var person = ScriptableObject.CreateInstance<RandomPerson>();
            // Gender is fixed to male, so the tests vary only profession and wealth.
            person.InitializeData(new PersonData(1) { profession = profession, wealth = wealth, gender = IPerson.Gender.Male });
            return person;
        }

        static SinData Deed(Game game, string professions, string season, string gender = "Neutral")
        {
            // The header names the columns FromCSV reads. The profession chain is quoted in the
            // data row because the chain contains commas. The row gives Boast +5 on forgive and -5
            // on punish.
            var csv = new CSVReader(Encoding.UTF8.GetBytes(
                "ID,Sin,Whisper,Group,Forgive,Punish,Category,Gender Requirement,Profession Requirement,Season Requirement,Forgive Sin Modifiers,Punish Sin Modifiers\n" +
                "1,I lied.,,,,,Boast," + gender + ",\"" + professions + "\"," + season + ",Boast(5),Boast(-5)\n"));
            // data[0] is the only data row, and it is read against this game's sin set.
            return SinData.FromCSV(csv.data[0], game.sins);
        }

        [Fact]
        public void SinConstraintChainPicksWhoMayConfess()
        {
            var game = GameStart.Run();
            // The asserts below pin down this chain. A baker passes even when poor. A farmer
            // passes when wealthy but fails as a commoner. A miller, who matches none of the
            // terms, passes even as a beggar.
            var any = Deed(game, "Baker,{Wealth > 2},!Farmer", "Any");
            Assert.True(any.CheckConstraints(Person("Baker", IPerson.Wealth.Poor)));
            Assert.True(any.CheckConstraints(Person("Farmer", IPerson.Wealth.Wealthy)));
            Assert.True(any.CheckConstraints(Person("Miller", IPerson.Wealth.Beggar)));
            Assert.False(any.CheckConstraints(Person("Farmer", IPerson.Wealth.Commoner)));

            // Whichever of Winter and Summer is not the current season is chosen, so the first
            // deed is out of season on any start day.
            var other = game.time.GetSeasonType() == GameTime.Season.Winter ? "Summer" : "Winter";
            Assert.False(Deed(game, "Baker", other).CheckConstraints(Person("Baker", IPerson.Wealth.Poor)));
            // The current season's name, as ToString gives it, is accepted in the season column.
            Assert.True(Deed(game, "Baker", game.time.GetSeasonType().ToString()).CheckConstraints(Person("Baker", IPerson.Wealth.Poor)));

            // an empty gender column is no requirement
            Assert.True(new Sin(game, Deed(game, "Baker", "Any", "")).IsCompatible(Person("Baker", IPerson.Wealth.Poor)));
        }

        [Fact]
        public void DeedTextNamesItsPeopleAndKeepsOtherDollarSigns()
        {
            var game = GameStart.Run();
            var owed = Deed(game, "Baker", "Any");
            owed.text = "I owe $5 to $maleName.";
            string said = null;
            // The call runs on a task with a five-second wait, so a call that never returns fails
            // the test instead of stalling the run. "$5" is not a name and must survive, while
            // $maleName must be replaced.
            Assert.True(Task.Run(() => said = RandomSituation.PreprocessSin(new Sin(game, owed))).Wait(5000));
            Assert.StartsWith("I owe $5 to ", said);
            Assert.DoesNotContain("$maleName", said);
        }

        [Fact]
        public void DrawsPreferTheLeastDrawnDeedsAndCategories()
        {
            var game = GameStart.Run();
            // Reset starts the sin set afresh, so the weights checked at the end follow from this
            // test's draws.
            game.sins.Reset();
            var baker = Person("Baker", IPerson.Wealth.Poor);
            var deeds = Enumerable.Range(0, 6).Select(_ => (ISin)new Sin(game, Deed(game, "Baker", "Any"))).ToList();
            var dealer = new SinCardDealer(game);
            dealer.Append(deeds);
            // There are twelve draws from six equal deeds. Because the least-drawn deed is
            // preferred, each deed must come up exactly twice.
            var drawn = Enumerable.Range(0, 12).Select(_ => dealer.GetNextSin(baker)).ToList();
            Assert.All(deeds, d => Assert.Equal(2, drawn.Count(x => x == d)));

            // twelve prides drawn, no envy: envy is drawn at full weight, pride at the least
            Assert.Equal(1f, game.sins.GetDrawWeight(game.sins.categories[(int)DeadlySin.Envy]));
            // Every Deed row is in the Boast category, which is the pride of the comment above.
            // The last argument compares to three decimal places.
            Assert.Equal(0.05f, game.sins.GetDrawWeight(game.sins.categories[(int)DeadlySin.Boast]), 3);
        }

        [Fact]
        public void DifficultyScalesGaugeChangesAndRewardsMoveLimits()
        {
            var game = GameStart.Run();
            var category = game.sins.categories[0];
            int before = category.value;
            // A worked example: on Hard, a Delta of 10 moves the gauge by 15, so gauge changes are
            // scaled by 1.5.
            game.bonuses.SetDifficulty(BonusManager.Difficulty.Hard);
            category.Delta(10);
            Assert.Equal(before + 15, category.value);

            int debtDays = game.bonuses.debtDays;
            // The bonus string names the limit and gives its amount in parentheses. Here it raises
            // the debt limit by two days.
            game.bonuses.AddBonus("DebtDays(2)");
            Assert.Equal(debtDays + 2, game.bonuses.debtDays);
        }

        [Fact]
        public void FamilyUpkeepFollowsAllowancesOverADay()
        {
            var game = GameStart.Run();
            var family = game.family;
            Assert.Contains(family.members, m => m.active);
            // Upkeep is raised as far as it goes. The loop ends when TryIncreaseUpkeep returns
            // null.
            while (family.TryIncreaseUpkeep() != null) { }
            int upkeep = family.ComputeUpkeep();
            var unpaid = family.members[0];
            unpaid.hasAllowance = false;
            // Turning off one member's allowance removes exactly that member's cost from the
            // total.
            Assert.Equal(upkeep - unpaid.cost, family.ComputeUpkeep());

            int gold = game.purse.goldCoins;
            var advance = family.Advance();
            // Advance is an enumerator. Stepping it to the end plays the whole day before upkeep
            // is charged.
            while (advance.MoveNext()) { }
            family.ChargeUpkeep();
            Assert.Equal(gold - (upkeep - unpaid.cost), game.purse.goldCoins);
            // The member left without an allowance ends the day Tense, and every other member
            // stays Normal.
            Assert.Equal(FamilyMember.State.Tense, unpaid.lastState);
            Assert.All(family.members.Where(m => m != unpaid), m => Assert.Equal(FamilyMember.State.Normal, m.lastState));
        }

        [Fact]
        public void PromisesAreKeptOnTheirDayOrGold()
        {
            var game = GameStart.Run();
            var promises = new Promises(game);
            // Spawn returns the base type, so the casts are needed to set each kind's own fields.
            var day = (DayPromise)IPromise.Spawn(IPromise.Type.Day);
            day.daysRemaining = 1;
            var gold = (GoldPromise)IPromise.Spawn(IPromise.Type.Gold);
            // The target is five gold above the current purse. The 10 gold of alms added below
            // reaches it.
            gold.goldTarget = game.purse.goldCoins + 5;
            gold.bigger = true;
            promises.AddPromise(day);
            promises.AddPromise(gold);

            // Check lists the promises that are met now. Neither is met at first, and the day
            // promise is met after one day. The day promise is not listed again once the gold
            // arrives.
            Assert.Empty(promises.Check());
            promises.OnAdvanceDay();
            Assert.Equal(new IPromise[] { day }, promises.Check());
            game.purse.AddTransaction("Alms", 10);
            Assert.Equal(new IPromise[] { gold }, promises.Check());
        }

        [Fact]
        public void SinStreamsReachTheirDecksAndComeBackFromTheSave()
        {
            var game = GameStart.Run();
            // Single also asserts that the Hamlet deck holds exactly one sin stream.
            var data = game.decks.decks["Hamlet"].sinStreams.Single();
            var stream = new SinStream(game, data);
            // Forgiving moves the stream on to its second sin, which must survive the JSON round
            // trip.
            stream.Forgive();
            var loaded = (SinStream)Factory.CardFromJSON(stream.ToJSON());
            // Same checks that the loaded card refers to the deck's own data object.
            Assert.Same(data, loaded.data);
            Assert.Equal(data.sins[1].text, loaded.GetCurrentSin().data.text);
        }

        [Fact]
        public void SaveVersionIsAcceptedMigratedOrRefused()
        {
            var game = GameStart.Run();
            // Writes the real save and reads it back from persistence.dat. It then sets version
            // 1.1, the given build number and an empty tutorials object, so the three cases below
            // differ only in build number.
            JSONNode Save(int build)
            {
                SaveManager.Save(game);
                var root = JSONNode.LoadFromFile(Application.persistentDataPath + "/persistence.dat");
                root["version"] = "1.1";
                root["buildNumber"].AsInt = build;
                root["tutorials"] = new JSONClass();
                return root;
            }

            // Build 124 is refused. Build 160 is accepted with tutorials left empty. Build 130 is
            // accepted and migrated, which fills tutorials in.
            Assert.False(VersionHandler.Check(Save(124)));
            var current = Save(160);
            Assert.True(VersionHandler.Check(current));
            Assert.Equal("{}", current["tutorials"].ToString());
            var old = Save(130);
            Assert.True(VersionHandler.Check(old));
            Assert.NotEqual("{}", old["tutorials"].ToString());
        }
    }
}
