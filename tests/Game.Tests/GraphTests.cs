/*
 * Loads test graphs from resources and drives them by hand, with the game from GameStart as
 * context. The story test initializes a card and a situation on the story, prewarms to reach the
 * root card and forgives it. It then saves the stage and variables to JSON, resets the card and
 * restores them. A second reset followed by a punish finishes the story. The second test starts a
 * scripted person's graph off the main thread and waits for its callback card.
 */
using System.Threading.Tasks;
using ContentNodes;
using GARROTIX;
using LORNEREX;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // A story graph from a plain JSON asset, run as the game runs a story situation, with the game as its context.
    public class GraphTests
    {
        [Fact]
        public void StoryRunsFromItsRootThroughDecisionsAndSurvivesItsJson()
        {
            var game = GameStart.Run();
            var story = Resources.Load<Story>("Tests/Visits");
            var card = new StoryCard();
            card.Initialize(game, story);
            var situation = new StorySituation();
            situation.Initialize(game, card);
            situation.PreWarm();
            var hello = Assert.IsType<CardNode>(story.stage.current);
            // The root card's line is filled in with the current try's name.
            Assert.Equal("Bless me, Father " + game.time.currentTry.name + ".", hello.GetLine());

            var pride = game.sins.GetCategoryByOldId("Pride");
            int value = pride.value, gold = game.purse.goldCoins, chloroform = game.purse.chloroform;
            situation.Play();
            situation.OnPlayerDecision(true);
            var again = Assert.IsType<CardNode>(story.stage.current);
            Assert.NotSame(hello, again);
            Assert.Equal("Again? Visit 2.", again.GetLine());
            // Forgiving applies the root's effects: Pride +5, gold +2 and chloroform +5.
            Assert.Equal(value + 5, pride.value);
            Assert.Equal(gold + 2, game.purse.goldCoins);
            Assert.Equal(chloroform + 5, game.purse.chloroform);

            var graph = story.stage.ToJSON();
            var variables = story.evaluator.GetJSONCache();
            // Reset moves the stage off the current card.
            card.Reset();
            Assert.NotSame(again, story.stage.current);
            story.evaluator.LoadJSONCache(variables);
            story.stage.FromJSON(graph);
            // The restored stage points at the same node object, and its line still counts visit
            // 2.
            Assert.Same(again, story.stage.current);
            Assert.Equal("Again? Visit 2.", again.GetLine());

            card.Reset();
            situation.PreWarm();
            Assert.Same(hello, story.stage.current);
            // Punishing at the root leaves no current node and marks the story completed.
            situation.OnPlayerDecision(false);
            Assert.Null(story.stage.current);
            Assert.True(story.completed);
        }

        [Fact]
        public void ASpecialPersonsGraphBeginsThroughItsImpersonationUpToItsCallbackCard()
        {
            var game = GameStart.Run();
            var person = ScriptableObject.CreateInstance<ScriptedPerson>();
            person.Initialize(game, Resources.Load<CardGraph>("Tests/Callback"));
            // Begin runs on a pool thread and must finish within five seconds.
            Assert.True(Task.Run(person.Begin).Wait(5000));
            Assert.Equal("Tap the clock, Father.", Assert.IsType<CallbackCardNode>(person.graph.current).line);
        }
    }
}
