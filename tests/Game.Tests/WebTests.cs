/*
 * Starts a loopback server for each test instance and points the game at it through the GAME_WEB
 * variable, which Start sets or clears before launching. The game keeps pending analytics payloads
 * in theBigT.dat of its save folder. Tracker and KeptEvents read that file to see what is still
 * unsent, while server.events and server.reports show what arrived. Dispose resets the variable,
 * the reporting cheat and the player loop, so none of them carries into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARROTIX;
using SimpleJSON;
using UnityEngine;
using WebServer;
using Xunit;

namespace GameTests
{
    // The game's web calls against the web stand-in server (stubs/WebServer) on loopback: analytics events sent,
    // kept in theBigT.dat while offline and sent on the next start, a sin report posted by the situation watcher.
    public class WebTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so each test gets
        /// its own server.
        /// </summary>
        readonly WebStandIn server = new WebStandIn().Start();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_WEB", null);
            Cheats.allowSinReporting = false;
            PlayerLoop.Reset();
            server.Dispose();
        }

        Game Start(string save = null, bool online = true)
        {
            // Setting the variable to null removes it, which leaves the game offline.
            Environment.SetEnvironmentVariable("GAME_WEB", online ? server.address : null);
            return GameStart.Run(save);
        }

        static JSONNode Tracker(string save) => JSON.Parse(File.ReadAllText(Path.Combine(save, "theBigT.dat")));

        static void Do(string command) => Assert.Equal("", Host.Program.Command(command));

        [Fact]
        public void GameOpenEventReachesTheServer()
        {
            string save = GameStart.NewSaveFolder();
            Start(save);
            // Waits until no payloads are pending, meaning every one was sent.
            GameStart.RunUntil(() => Tracker(save)["payloads"].Count == 0);
            var open = Assert.Single(server.events, e => e.name == "GameOpen");
            // The event's distinct_id must be the uniqueID kept in theBigT.dat.
            Assert.Equal(Tracker(save)["uniqueID"].Value, open.Prop("distinct_id"));
            Assert.Equal(0, Tracker(save)["payloads"].Count);
        }

        // The events that theBigT.dat still holds, in order: a batched payload holds several.
        static List<string> KeptEvents(string save)
        {
            var kept = Tracker(save)["payloads"];
            var events = new List<string>();
            for (int i = 0; i < kept.Count; i++)
            {
                var data = kept[i]["data"];
                // A data with no array entries is read as one event. Otherwise each entry is one
                // event.
                if (data.AsArray.Count == 0) events.Add(data["event"].Value);
                for (int j = 0; j < data.AsArray.Count; j++) events.Add(data[j]["event"].Value);
            }
            return events;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnsentEventsAreKeptInTheBigTAndSentOnTheNextStart(bool closedPort)
        {
            string save = GameStart.NewSaveFolder();
            if (closedPort)
            {
                // Nothing listens there: each failed send is retried on a later frame, and kept meanwhile.
                Environment.SetEnvironmentVariable("GAME_WEB", new WebStandIn().address);
                GameStart.Run(save);
                // The key press and five seconds of play give the game frames in which to try and
                // fail its sends.
                Do("key D");
                PlayerLoop.Run(5f);
            }
            else
            {
                Start(save, online: false);
                // With GAME_WEB unset, the game reports no internet reachability.
                Assert.Equal(NetworkReachability.NotReachable, Application.internetReachability);
            }
            var names = KeptEvents(save);
            Assert.Contains("GameOpen", names);
            Assert.Empty(server.events);

            Start(save);
            GameStart.RunUntil(() => KeptEvents(save).Count == 0);
            // The kept events arrive first, in their kept order, and the new start's own GameOpen
            // follows them.
            Assert.Equal(names, server.events.Take(names.Count).Select(e => e.name));
            Assert.Contains("GameOpen", server.events.Skip(names.Count).Select(e => e.name));
            Assert.All(server.events, e => Assert.Equal(Tracker(save)["uniqueID"].Value, e.Prop("distinct_id")));
            Assert.Equal(0, Tracker(save)["payloads"].Count);
        }

        [Fact]
        public void SinReportFromTheSituationWatcherArrivesWithItsFields()
        {
            Cheats.allowSinReporting = true;
            var game = Start();
            // The active situation's ID is taken before judging, since the report must name that
            // situation.
            var judged = game.situationHandler.GetActive().AsSituationID();
            PlayerLoop.PressKey(KeyCode.RightArrow);
            PlayerLoop.Run(4f);
            game.tutorials.Complete(Tutorials.Step.ChangeCategoryView);
            Do("tap Clock");
            Do("tap FlagASinBtn");
            Do("tap Content/SituationEntry(Clone)");
            // an empty draw bucket shown, then the situation's own: its entries show again
            var bucket = Host.Program.Find("SituationWatcherView(Clone)").GetComponent<SituationWatcherView>().bucketView;
            // An empty snapshot is shown first, so the check below proves that tapping
            // DrawBucketBtn brings the entries back.
            bucket.Show(new BucketSnapshot(0));
            Do("tap DrawBucketBtn");
            Assert.True(bucket.EntryPrefab.activeInHierarchy);
            Do("type Form/Comment wrong sin here");
            Do("tap SubmitBtn");
            GameStart.RunUntil(() => server.reports.Count > 0);
            var report = Assert.Single(server.reports);
            Assert.Equal(judged.type.ToString(), report["type"]);
            // A missing deck or id is sent as an empty string.
            Assert.Equal(judged.deckID ?? "", report["deck"]);
            Assert.Equal(judged.id ?? "", report["id"]);
            Assert.Equal("wrong sin here", report["comment"]);
        }

        [Fact]
        public void DeathEventReachesTheServer()
        {
            var game = Start();
            game.tutorials.Complete(Tutorials.Step.ChangeCategoryView);
            game.tutorials.Complete(Tutorials.Step.FirstNewSeason);
            int gold = game.purse.goldCoins;
            Do("tap Clock");
            Do("tap SuicideBtn");
            GameStart.RunUntil(() => server.events.Any(e => e.name == "Death"));
            var death = Assert.Single(server.events, e => e.name == "Death");
            Assert.Equal("Suicide", death.Prop("death"));
            // The gold is read as raw JSON and its quotes are trimmed, so it matches whether it
            // was sent as a number or as a string.
            Assert.Equal(gold.ToString(), death.properties.GetProperty("progress").GetProperty("gold").GetRawText().Trim('"'));
        }
    }
}
