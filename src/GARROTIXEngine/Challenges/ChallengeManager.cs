/*
 * Holds the challenges currently running for one Game: preemption whispers, confession challenges
 * and category caps. It drives them from time events and saves and restores them as JSON.
 * Preemptions still pending at day end are resolved as failed, and cap challenges receive every
 * time event. StoryNodeRef stores a challenge node as deck, story, stage name and node index, and
 * Resolve finds the node again through the game's decks on load. FromJSON calls Reset first, so
 * loaded data replaces the current lists. Entries that cannot be restored are logged and skipped,
 * and the load carries on.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace GARROTIX
{
    public class ChallengeManager
    {
        Game game;

        public List<PreemptChallengeWhisper> preemptions { get; protected set; }
        public ConfessionChallengesData confessionChallengeData { get; protected set; }
        public List<ConfessionChallenge> activeConfessionChallenges { get; protected set; }
        public List<CategoryCapChallenge> categoryCaps { get; protected set; }

        public ChallengeManager(Game game)
        {
            this.game = game;
            preemptions = new List<PreemptChallengeWhisper>();
            confessionChallengeData = new ConfessionChallengesData(game);
            activeConfessionChallenges = new List<ConfessionChallenge>();
            categoryCaps = new List<CategoryCapChallenge>();
        }

        public void OnTimeEvent(GameTime.Event timeEvent)
        {
            if(timeEvent == GameTime.Event.OnDayWillEnd)
            {
                // A whisper still pending when the day ends was never preempted, so it is resolved
                // as a failure. The parent story is bound to the game first, because
                // OnChallengeResult reads graph.parentStory to put the story back as a situation.
                for(int i = 0; i < preemptions.Count; ++i)
                {
                    var graph = preemptions[i].node.graph;
                    graph.parentStory.Bind(game);
                    preemptions[i].OnWhisperNotPreempted();
                }
            
                // Clearing after the loop means each pending preemption reports its failure once
                // and is then gone.
                preemptions.Clear();
            } 

            // The loop runs over a copy, so a cap challenge's OnTimeEvent can change categoryCaps
            // without breaking this enumeration.
            var cache = new List<CategoryCapChallenge>(categoryCaps.ToArray());
            cache.ForEach(x => x.OnTimeEvent(timeEvent));
        }

        public JSONNode ToJSON()
        {
            var root = new JSONClass();
            var jsonPreemptInject = new JSONArray();

            // Only the node reference is written; on load the whisper is rebuilt from the resolved
            // node.
            for(int i = 0; i < preemptions.Count; ++i)
            {
                jsonPreemptInject.Add(preemptions[i].node.GetRef().ToJSON());
            }

            root["preemptions"] = jsonPreemptInject;

            var jsonActiveConfessions = new JSONArray();

            for(int i = 0; i < activeConfessionChallenges.Count; ++i)
            {
                var confession = activeConfessionChallenges[i];
                jsonActiveConfessions.Add(confession.ToJSON());
            }

            root["confessions"] = jsonActiveConfessions;

            JSONArray jsonCategoryCaps = new JSONArray();

            for(int i = 0; i < categoryCaps.Count; ++i)
            {
                jsonCategoryCaps.Add(categoryCaps[i].ToJSON());
            }
            
            root["caps"] = jsonCategoryCaps;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            // Reset unbinds the caps and starts all three lists empty, so loading twice does not
            // duplicate entries.
            Reset();

            var jsonPreempts = root["preemptions"].AsArray;

            for(int i = 0; i < jsonPreempts.Count; ++i)
            {
                var reference = new StoryNodeRef();
                reference.FromJSON(jsonPreempts[i]);
                
                var node = reference.Resolve(game);
                // Resolve returns null on failure, and null or a node of another type fails this
                // test and is only logged.
                if(node is ContentNodes.PreemptChallengeNode)
                {
                    var preemptNode = node as ContentNodes.PreemptChallengeNode;
                    preemptions.Add(new PreemptChallengeWhisper(preemptNode));
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[ChallengeManager] Cannot load preemption challenge.");
                }
            }

            var jsonConfessions = root["confessions"].AsArray;

            for(int i = 0; i < jsonConfessions.Count; ++i)
            {
                var json = jsonConfessions[i];
                // ConfessionChallenge.FromJSON throws when its node or sin data is missing. That
                // entry is dropped here and the remaining ones still load.
                try
                {
                    var confession = new ConfessionChallenge(game);
                    confession.FromJSON(json);

                    activeConfessionChallenges.Add(confession);
                }
                catch(System.Exception e)
                {
                    UnityEngine.Debug.LogWarning("[ChallengeManager] Cannot load confession challenge: " + e.Message);
                }
            }
            
            var jsonCaps = root["caps"].AsArray;

            for(int i = 0; i < jsonCaps.Count; ++i)
            {
                var json = jsonCaps[i];
                try
                {
                    var cap = new CategoryCapChallenge(game);
                    cap.FromJSON(json);

                    categoryCaps.Add(cap);
                }
                catch(System.Exception e)
                {
                    UnityEngine.Debug.LogWarning("[ChallengeManager] Cannot load cap challenge: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The lists are replaced rather than cleared, and caps are unbound before they are
        /// dropped. confessionChallengeData is kept, because it is content loaded once in the
        /// constructor.
        /// </summary>
        public void Reset()
        {
            preemptions = new List<PreemptChallengeWhisper>();
            activeConfessionChallenges = new List<ConfessionChallenge>();
            
            categoryCaps.ForEach(x => x.Unbind());
            categoryCaps = new List<CategoryCapChallenge>();
        }
    }

    /// <summary>
    /// Addresses a node by deck id, story id, stage name and its index in that stage graph's node
    /// list. The index stays valid only while the graph's node order does not change.
    /// </summary>
    public class StoryNodeRef
    {
        public string deck;
        public string story;
        public string stage;
        public int nodeIdx;

        /// <summary>
        /// An exception anywhere in the lookup, for instance a nodeIdx outside graph.nodes, is
        /// caught, logged with its stack trace and turned into null. A node that is not an INode
        /// also yields null through the cast.
        /// </summary>
        public LORNEREX.Nodes.INode Resolve(Game game)
        {
            try
            {
                var targetStory = game.decks.GetStoryById(story, deck);
                var graph = targetStory.GetStageGraph(stage);

                return graph.nodes[nodeIdx] as LORNEREX.Nodes.INode;
            }
            catch(System.Exception e)
            {
                UnityEngine.Debug.LogWarning("[StoryNodeRef] Cannot resolve reference: "  + e.Message + "\n" + e.StackTrace);
                return null;
            }
        }

        public JSONNode ToJSON()
        {
            var root = new JSONClass();
            root["deck"] = deck;
            root["story"] = story;
            root["stage"] = stage;
            root["nodeIdx"].AsInt = nodeIdx;
            return root;
        }

        public void FromJSON(JSONNode root)
        {
            deck = root["deck"];
            story = root["story"];
            stage = root["stage"];
            nodeIdx = root["nodeIdx"].AsInt;
        }
    }
}
