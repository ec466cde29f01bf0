/*
 * Tracks one running confession challenge: a deck of sins dealt by a SinCardDealer, plus counts of
 * forgiving and punishing decisions measured against its ConfessionChallengeNode's requirements.
 * Setup is used when the node first triggers. FromJSON rebuilds the same state from a save: it
 * finds the node through a StoryNodeRef and re-creates sins from the ConfessionChallengesData list
 * with the same id. Each OnDecision updates a count, may end the challenge through the node, and
 * schedules a banner interrupt for the end of the situation.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace GARROTIX
{
    public class ConfessionChallenge
    {
        public string id { get; protected set; }

        public int forgiveness, punishment;

        public SinCardDealer sinDealer { get; protected set; }

        public ContentNodes.ConfessionChallengeNode node { get; protected set; }

        Game game;

        public ConfessionChallenge(Game game)
        {
            this.game = game;
            sinDealer = new SinCardDealer(game);
        }


        public bool lastDecision { get; protected set; }

        public bool isFinished { get; protected set; }

        public void Setup(string id, List<ISin> sins, ContentNodes.ConfessionChallengeNode node)
        {
            this.id = id;
            this.node = node;

            sinDealer.Append(sins);
        }

        public ISin Draw(IPerson person)
        {
            return sinDealer.GetNextSin(person);
        }

        /// <summary>
        /// A true decision counts as forgiveness, false as punishment. Success needs both
        /// requirements met. Failure comes once the remaining confessions can no longer cover what
        /// is still required. The banner is scheduled after every decision, including the one that
        /// ends the challenge.
        /// </summary>
        public void OnDecision(bool right)
        {
            if(right)
            {
                forgiveness++;
            }
            else
            {
                punishment++;
            }
            
            lastDecision = right;

            if(forgiveness >= node.forgiveRequirement && punishment >= node.punishRequirement)
            {
                node.graph.parentStory.Bind(game);
                node.OnChallengeResult(true);
                isFinished = true;
            }
            else if(OpposedConfessionsUntilFailure() < 0)
            {
                node.graph.parentStory.Bind(game);
                node.OnChallengeResult(false);
                isFinished = true;
            }

            var interrupt = new GARROTIX.GameEventInterrupt();
            interrupt.type = ScriptNodes.GameEventNode.Type.ConfessionChallengeBanner;
            interrupt.id = id;

            game.loop.interrupts.Schedule(interrupt, LoopInterrupts.Point.SituationEnd);
        }

        /// <summary>
        /// True when more forgiveness than punishment is required; with the node defaults of 5 and
        /// 0 this is true.
        /// </summary>
        public bool HasForgiveTarget()
        {
            return node.forgiveRequirement > node.punishRequirement;
        }

        public int GetConfessed()
        {
            return forgiveness + punishment;
        }

        /// <summary>
        /// Gives how many more decisions can go against the requirements; a negative value means
        /// the challenge is already lost. Requirements already met count as zero through Math.Max.
        /// Example with defaults (7 confessions, forgive 5, punish 0) after 3 punishes: left = 4,
        /// forgiveLeft = 5, punishLeft = 0, so the result is -1.
        /// </summary>
        public int OpposedConfessionsUntilFailure()
        {
            int confessed = GetConfessed();
            var left = node.confessionCount - confessed;

            var forgiveLeft = System.Math.Max(0, node.forgiveRequirement - forgiveness);
            var punishLeft = System.Math.Max(0, node.punishRequirement - punishment);
            return left - forgiveLeft - punishLeft;
        }

        public JSONNode ToJSON()
        {
            var root = new JSONClass();
            root["id"] = id;
            root["nodeRef"] = node.GetRef().ToJSON();
            root["forgiveCount"].AsInt = forgiveness;
            root["punishCount"].AsInt = punishment;
            root["sins"] = sinDealer.ToJSON();

            return root;
        }

        /// <summary>
        /// Throws when the node cannot be resolved or no sin data exists for the id;
        /// ChallengeManager.FromJSON catches this and skips the entry.
        /// </summary>
        public void FromJSON(SimpleJSON.JSONNode root)
        {
            id = root["id"];

            var nodeRef = new StoryNodeRef();
            nodeRef.FromJSON(root["nodeRef"]);

            var node = nodeRef.Resolve(game);
            if(node != null)
            {
                this.node = node as ContentNodes.ConfessionChallengeNode;
            }
            else
            {
                throw new System.Exception("Cannot find ConfessionChallengeNode.");
            }

            forgiveness = root["forgiveCount"].AsInt;
            punishment = root["punishCount"].AsInt;

            var data = game.challenges.confessionChallengeData;
            if(!data.challenges.ContainsKey(id))
            {
                throw new System.Exception("Cannot find challenge sin data.");
            }

            var datas = data.challenges[id];

            // Each saved sin is matched by its integer id against this challenge's SinData list
            // and rebuilt as a new Sin.
            System.Func<SimpleJSON.JSONNode, ISin> injectSinFactory = (sinRoot) => 
            {
                var sinData = datas.Find(x => (x.id == sinRoot["id"].AsInt));
                return new Sin(game, sinData);
            };

            sinDealer.FromJSON(root["sins"], injectSinFactory);
        }
    }
}
