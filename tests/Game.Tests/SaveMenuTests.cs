/*
 * Drives save files, the pause menu, the cheats and the tutorials through the host's commands. Do
 * sends a command, requires empty output and runs frames. StartOnSave edits the JSON save a
 * previous run wrote and starts a new game on it. The tests run several game starts in sequence on
 * one save folder, so each step depends on the file the step before left. Cheat flags are static
 * and are reset in finally, so they cannot carry into later tests.
 */
using System.IO;
using System.Linq;
using GARROTIX;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // Save and load, the pause menu, the cheats and the tutorials, through the host's commands.
    public class SaveMenuTests
    {
        static void Do(string command, float seconds = 1f)
        {
            // Empty output means the command was accepted.
            Assert.Equal("", Command(command));
            PlayerLoop.Run(seconds);
        }

        // Forgives the cards on screen (the first run's first story takes two), running until the next.
        static void Forgive(int count)
        {
            for (int i = 0; i < count; i++)
                Do("key RightArrow", 3f);
        }

        static string Line() => Find("Paragraph(Clone)").GetComponent<UnityEngine.UI.Text>().text;

        // Starts on a save that the first run wrote, changed by edit.
        internal static Game StartOnSave(string save, System.Action<JSONNode> edit)
        {
            // The parsed tree is edited, written back to the same file, and then a game starts on
            // that folder.
            string file = Path.Combine(save, "persistence.dat");
            var root = JSONNode.LoadFromFile(file);
            edit(root);
            root.SaveToFile(file);
            return GameStart.Run(save);
        }

        [Fact]
        public void BrokenOrRefusedSaveIsBackedUpAndHardResetReloadsTheScene()
        {
            // broken.dat is where a refused save is copied.
            string save = GameStart.NewSaveFolder(), file = Path.Combine(save, "persistence.dat"), broken = Path.Combine(save, "broken.dat");
            GameStart.Run(save);
            Forgive(2);

            // An unknown deck name gets the save refused: it is copied to broken.dat,
            // persistence.dat is gone, and play starts from the first card.
            StartOnSave(save, root => root["decks"]["gameDecks"][0]["name"] = "Nowhere");
            Assert.Contains("Nowhere", File.ReadAllText(broken));
            Assert.False(File.Exists(file));
            Assert.StartsWith("Bless me", Line());

            Forgive(2);
            string cut = File.ReadAllText(file).Substring(0, 200); // a save cut short
            File.WriteAllText(file, cut);
            GameStart.Run(save);
            // The whole truncated text turns up in broken.dat.
            Assert.Equal(cut, File.ReadAllText(broken));
            Assert.StartsWith("Bless me", Line());

            Forgive(2);
            // A different build number first shows an info popup instead of the card. Only after
            // Continue is the save backed up and play started over.
            StartOnSave(save, root => root["buildNumber"].AsInt = 124);
            Assert.NotNull(Find("InfoPopup(Clone)"));
            Assert.Null(Find("Paragraph(Clone)"));
            Do("tap ContinueBtn", 6f);
            Assert.Equal(124, JSONNode.LoadFromFile(broken)["buildNumber"].AsInt);
            Assert.StartsWith("Bless me", Line());

            var game = Game.Get();
            game.tutorials.Complete(Tutorials.Step.ChangeCategoryView);
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            Do("tap Clock");
            Do("tap HardResetBtn");
            // Escape dismisses the confirm without agreeing; the second try agrees.
            Do("key Escape");
            Assert.Null(Find("AgreeBtn"));
            Do("tap HardResetBtn");
            Do("tap AgreeBtn", 6f);
            // Agreeing builds a new Game, with tutorial progress cleared.
            Assert.NotSame(game, Game.Get());
            Assert.Null(Find("PauseScreen(Clone)"));
            Assert.False(Game.Get().tutorials.IsPlayed(Tutorials.Step.FirstNewSeason));
            Assert.StartsWith("Bless me", Line());
        }

        [Fact]
        public void PauseMenuResumesKeepsSoundAndMarksSeenAchievements()
        {
            string save = GameStart.NewSaveFolder();
            var game = GameStart.Run(save);
            game.tutorials.Complete(Tutorials.Step.ChangeCategoryView);
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            Forgive(1);
            Do("tap Clock");
            Assert.True(game.time.isPaused);
            Do("tap SoundBtn");
            // Muting swaps the icon to SoundOff, and the muted setting holds through the restart
            // below.
            Assert.Equal("SoundOff", Find("SoundBtn/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Do("tap SocialBtn");
            Do("key Escape");
            Assert.Null(Find("SocialPopup(Clone)"));
            Do("tap ResumeBtn");
            Assert.False(game.time.isPaused);
            // Opening the menu marked the menu tutorial as played.
            Assert.True(game.tutorials.IsPlayed(Tutorials.Step.InGameMenuTutorial));
            Forgive(1);

            // Restarting on the same folder opens on the pause screen with sound muted and an
            // achievement notice shown.
            game = GameStart.Run(save);
            Assert.True(game.sounds.muted);
            Assert.NotNull(Find("PauseScreen(Clone)"));
            Assert.NotNull(Find("AchievementsBtn/Notification"));
            // Single fails unless exactly one active item is named The Jack of Spades.
            Transform Jack() => Find("Items").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf && t.Find("Name").GetComponent<UnityEngine.UI.Text>().text == "The Jack of Spades");
            Do("tap AchievementsBtn");
            Assert.True(Jack().Find("Notification").gameObject.activeSelf);
            // Click returns true when it lands; one frame later the details are open and the
            // item's notice is cleared.
            Assert.True(PointerInput.Click(Jack().gameObject));
            PlayerLoop.Step();
            Assert.NotNull(Find("Details/Title"));
            Assert.False(Jack().Find("Notification").gameObject.activeSelf);
            // Two Escapes close the details and then the list. Reopening the list shows the notice
            // stays cleared.
            Do("key Escape");
            Do("key Escape");
            Assert.Null(Find("AchievementsView(Clone)"));
            Do("tap AchievementsBtn");
            Assert.False(Jack().Find("Notification").gameObject.activeSelf);
            Do("tap CloseBtn");

            // After the suicide button and Continue, the main menu is reached, where the credits
            // open and close with Escape.
            Do("tap SuicideBtn", 3f);
            Do("tap ContinueBtn", 4f);
            Do("tap CreditsBtn");
            Assert.NotNull(Find("CreditsView(Clone)"));
            Do("key Escape");
            Assert.Null(Find("CreditsView(Clone)"));
            Assert.NotNull(Find("MainMenu(Clone)"));
        }

        [Fact]
        public void TutorialPointersCategoryHelpAndCheats()
        {
            var game = GameStart.Run();
            try
            {
                // Punishing the first card brings up the tutorial pointer.
                Command("key LeftArrow");
                PlayerLoop.Run(3f);
                Assert.NotNull(Find("TutorialPointer(Clone)"));
                Do("tap Boast/SinCategoryThumb(Clone)");
                // Boast's thumb opens help titled with the first category's balance name.
                Assert.Equal(game.sins.categories[0].balanceName, Find("SinCategoryHelp(Clone)/Title").GetComponent<UnityEngine.UI.Text>().text);
                Do("key Escape", 2f);
                Assert.Null(Find("SinCategoryHelp(Clone)"));
                Assert.True(game.tutorials.IsPlayed(Tutorials.Step.TapOnCategory));
                Assert.NotNull(Find("TutorialPointer(Clone)"));
                // A 200-unit drag across the categories completes the view-change tutorial, and
                // the next line is about the clock.
                Do("drag SinCategories 200", 3f);
                Assert.True(game.tutorials.IsPlayed(Tutorials.Step.ChangeCategoryView));
                Assert.StartsWith("The clock", Line());
                Do("tap Clock");
                Assert.Null(Find("TutorialPointer(Clone)"));
                Do("tap ResumeBtn", 3f);
                // After resuming, the card waits for input and the clock line is gone.
                Assert.Equal(ConfessionCard.State.WaitingInput, game.confessionary.card.state);
                Assert.DoesNotContain("clock", Line());

                // A static flag that must be on for CheatsBtn to be tapped.
                Cheats.cheatMenu = true;
                Do("tap Clock");
                Do("tap CheatsBtn");
                int gold = game.purse.goldCoins;
                Do("tap AddGoldBtn");
                Do("tap GodMode");
                Assert.True(Cheats.ignoreOutcomeDeltas);
                Do("key I");
                Assert.False(Find("GodMode").GetComponent<UnityEngine.UI.Toggle>().isOn);
                Do("key KeypadPlus");
                // The gold tap and keypad plus together add 20.
                Assert.Equal((gold + 20).ToString(), Find("Gold/Value").GetComponent<UnityEngine.UI.Text>().text);
                Do("tap BackBtn");
                Assert.Null(Find("CheatsScreen(Clone)"));
                Do("tap ResumeBtn");
                // D is the cheat that ends the game.
                Do("key D", 3f);
                Assert.NotNull(Find("EndGameScreen(Clone)"));
            }
            finally
            {
                Cheats.cheatMenu = false;
                Cheats.ignoreOutcomeDeltas = false;
            }
        }
    }
}
