/*
 * Builds the two demo scenes through the host and checks them with tap commands and the texts of
 * named objects. Start resets the frame loop and gives the scene a fresh save folder. It registers
 * the builder, so a scene reload rebuilds this scene, then builds it once and runs one frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Program;

namespace GameTests
{
    // The scenes apart from the game's: the test scene (Test, TestData, TestRunner, TestView) and the UIEffect demo.
    public class DemoScenesTests
    {
        static void Start(Func<GameObject> build)
        {
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", GameStart.NewSaveFolder());
            PlayerLoop.SceneBuilder = () => build();
            build();
            PlayerLoop.Step();
        }

        static string TextOf(string name) => Find(name).GetComponent<Text>().text;

        [Fact]
        public void TestScenePlaysASpecialAndAStory()
        {
            Start(Host.TestScene.Build);
            // Before a card is picked, the scene shows its idle label.
            Assert.Equal("Pick a card to play", TextOf("NotPlaying/Label"));
            Assert.Equal("", Command("tap Killer"));
            Assert.Equal("Mr. Jason", TextOf("Card/Name"));
            // The special card's condition shows in the view log evaluated to 1.
            Assert.Contains("Coins >= 5 is 1", TextOf("View/Log"));
            Command("tap ForgiveBtn");
            Assert.Contains("StringEvent: coinSpent", TextOf("View/Log"));
            // After forgiving, the choice buttons are gone.
            Assert.Null(Find("ForgiveBtn"));

            Command("tap WifeTutorial");
            string first = TextOf("Card/Line");
            Assert.Equal("Maria, your wife", TextOf("Card/Name"));
            Command("tap ForgiveBtn");
            // Forgiving moves the wife's story to another line; punishing then ends play.
            Assert.NotEqual(first, TextOf("Card/Line"));
            Command("tap PunishBtn");
            Assert.Equal("Try to play again?", TextOf("NotPlaying/Label"));
        }

        [Fact]
        public void EffectDemoSetsTimeScaleAndOpensCapturesAndClosesThePopup()
        {
            Start(Host.TestScene.BuildEffectDemo);
            Command("tap SlowBtn");
            // SlowBtn sets the time scale to 0.1, and NormalBtn below restores 1.
            Assert.Equal(0.1f, Time.timeScale);
            Assert.Null(Find("PopupRoot"));
            // Each button puts the popup's animator on layer 0 into the state of the same name.
            foreach (var state in new[] { "Open", "Capture", "Close" })
            {
                Assert.Equal("", Command("tap " + state + "Btn"));
                var popup = Find("PopupRoot").GetComponent<Animator>();
                Assert.True(popup.GetCurrentAnimatorStateInfo(0).IsName(state), state);
            }
            Command("tap NormalBtn");
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
