/*
 * Wraps one Story as a playable game card and drives it. Initialize binds the story and its
 * context, and immediately assigns random characters. Begin is used on a fresh start: it runs the
 * current stage's nodes until one needs input. OnPlayerDecision passes the player's choice to that
 * node, and Play then resumes the stage. ToJSON and FromJSON save the story's progress, stage
 * graphs and random characters, and restore them onto the story found by name and deck.
 */
using LORNEREX;
using ContentNodes;
using SOLDANO.Cards;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
    public class StoryCard : IGameCard
    {
        /* How much longer does this story have to be played before it's put into the 
         * forced story pool? */
        public int weight;
        /* How often has this story been played, again? */
        public int timesPlayed;

        public IBBContext context { get; protected set; }

        public Story data { get; protected set; }
        public StoryPerson character
        {
            get { return data.character; }
            private set { }
        }

        public StoryCard() { }

        /// <summary>
        /// A null story is allowed here and leaves weight at 0, but Begin, Reset and ToJSON read
        /// data without a null check.
        /// </summary>
        public void Initialize(IBBContext context, Story story)
        {
            this.context = context;
            this.data = story;

            if (story != null)
                weight = story.weight;
            else
                weight = 0;

            /* Trigger all assets to load. */
            if (data != null)
            {
                data.Initialize(context);
                data.characters.ForEach(x => {
                    x.person.Initialize(context);
                    /* We assign a random person immediately. */
                    if (x.person is RandomStoryPerson) {
                        var person = x.person as RandomStoryPerson;
                        person.Assign(data);
                    }
                });
            }
        }

        /* Start the graph. Only called on "cold start" del not when restoring from a save. */
        public void Begin()
        {
            data.Begin();
            // This counts on the stage graph itself; the card's own timesPlayed field is not
            // touched here.
            data.stage.timesPlayed ++;

            /* Execute the story until we get to a node that requires decision-making. */
            int i = 0;
            const int InfiniteLoopLimiter = 10000;
            // Nodes are fired with prewarm true until the stage runs out or stops at a decision or
            // callback card node. The 10000-step cap stops a graph whose nodes never move current
            // to one of those.
            while (data.stage.current != null && !(data.stage.current is ContentNodes.IDecisionNode) && !(data.stage.current is ContentNodes.CallbackCardNode)) {
                data.stage.current.Trigger(true);

                i++;
                if (i >= InfiniteLoopLimiter) {
                    Debug.LogWarning("[StoryCard] Potential infinite loop averted. You need to check this, sir...");
                    break;
                }
            }
        }

        /* After a decision got made (or not), the story cycle picks the 
         * story back up. */
        public virtual void Play()
        {
            if (data == null)
            {
                Debug.LogWarning("[StoryCard] There's no story set...");
                return;
            }

            /* Grab the current stage. */
            LORNEREX.Graph stage = data.stage;
            if (stage == null)
            {
                Debug.LogWarning("[StoryCard] No current stage in story.");
                return;
            }

            /* Trigger the current node, until a decision is encountered. */
            stage.current.Trigger(false);
        }

        public void OnPlayerDecision(bool right)
        {
            if (data.stage == null || data.stage.current == null)
            {
                Debug.LogWarning("[StoryCard] This should not happen.");
                return;
            }
            /* You can only really decide in a decision node. */
            LORNEREX.Nodes.INode node = data.stage.current;
            // The bool is forwarded as-is; true presumably means the right-hand choice, and any
            // other node kind only logs a warning.
            if (node is ContentNodes.IDecisionNode)
            {
                ContentNodes.IDecisionNode decisionNode = node as ContentNodes.IDecisionNode;
                decisionNode.OnDecision(right);
            }
            else
            {
                Debug.LogWarning("[CardGraph] Current node is not a decision node.");
            }
        }

        /** 
         * J S O N     B L O C K
         */
        public void Reset()
        {
            data.Reset(false);
        }

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();

            // Deck and name are what FromJSON uses to find the same Story again.
            root["type"] = "story";
            root["deck"] = data.deck;
            root["name"] = data.name;
            root["currentStage"] = data.currentStage;
            root["currentCharacter"].AsInt = data.currentCharacter;
            root["completed"].AsBool = data.completed;

            root["storyEvaluator"] = data.evaluator.GetJSONCache();

            JSONArray stages = new JSONArray();
            // Each stage graph is saved under its stage name so it can be matched by name on load.
            for (int i = 0; i < data.stages.Count; i++) {
                string name = data.stages[i].name;
                LORNEREX.Graph graph = data.stages[i].graph;
                JSONClass stageNode = new JSONClass();
                stageNode["id"] = name;
                stageNode["graph"] = graph.ToJSON();
                stages.Add(stageNode);
            }
            root["stages"] = stages;

            root["weight"].AsInt = weight;
            root["timesPlayed"].AsInt = timesPlayed;

            JSONArray characters = new JSONArray();
            for (int i = 0; i < data.characters.Count; i++) {
                // Only randomly assigned characters are saved, each with its index in
                // data.characters, because fixed characters come from the story asset.
                if (data.characters[i].person is RandomStoryPerson) {
                    var charNode = new JSONClass();
                    charNode["idx"].AsInt = i;
                    charNode["char"] = data.characters[i].person.ToJSON();
                    characters.Add(charNode);
                }
            }
            root["randomChars"] = characters;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            Game game = Game.Get();

            string id = root["name"];
            string deck = root["deck"];
            // Looks the story up by name and deck. If it is not found, the method returns and
            // leaves data null.
            data = game.decks.GetStoryById(id, deck);
            if (data == null) {
                Debug.LogWarning("[StoryCard] Could not load story card.");
                return;
            }

            // The game instance is passed as the story's context, the same role the context plays
            // in Initialize.
            data.Initialize(game);

            data.currentStage = root["currentStage"];
            data.currentCharacter = root["currentCharacter"].AsInt;
            data.SetCompleted(root["completed"].AsBool);
            data.evaluator.LoadJSONCache(root["storyEvaluator"]);

            var stages = root["stages"].AsArray;
            for (int i = 0; i < stages.Count; i++) {
                string name = stages[i]["id"];
                // Stages are matched by name, so renaming a stage in the asset drops its saved
                // graph with a warning.
                var storyStage = data.stages.Find(x => x.name == name);
                if (storyStage == null) {
                    Debug.LogWarning("[StoryCard] Stage " + name + " was saved, but is not defined in the Story.");
                    continue;
                }

                /* Load the stage graph now. */
                storyStage.graph.FromJSON(stages[i]["graph"]);
            }

            this.weight = root["weight"].AsInt;
            this.timesPlayed = root["timesPlayed"].AsInt;

            /* Let's parse out all the random characters. */
            var chars = root["randomChars"].AsArray;
            for (int i = 0; i < chars.Count; i++) {
                int idx = chars[i]["idx"].AsInt;
                var charNode = chars[i]["char"];
                // The saved index is used directly, so the story's character list must keep the
                // same order it had when saved.
                data.characters[idx].person.FromJSON(charNode);
            }
        }
    }
}
