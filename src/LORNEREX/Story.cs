/*
 * Keeps the story's stages and characters and tracks which of each is current. Initialize gives
 * every stage graph this story as parent, the one shared evaluator and its own preprocessor over
 * that evaluator. Bind then binds each graph to the context. Reset rewinds every graph, returns to
 * the first stage and character, and rebuilds the evaluator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [System.Serializable]
    public class StageEntry
    {
        public string name;
        public Graph graph;
    }

    /* A story: named stage graphs sharing one evaluator, and the characters who tell it. */
    public class Story : ScriptableObject
    {
        public List<StageEntry> stages = new List<StageEntry>();
        public List<CharacterEntry> characters = new List<CharacterEntry>();
        public int weight;
        public bool incrementWeight;
        public bool isTutorial;
        public bool isSpecialEvent;

        public string deck { get; protected set; }
        public string currentStage { get; set; }
        public int currentCharacter { get; set; }
        public bool completed { get; protected set; }
        public EvalEngine evaluator { get; protected set; }

        private IBBContext context;

        public Graph stage
        {
            get { return this.GetStageGraph(this.currentStage); }
        }

        public StoryPerson character
        {
            // An index outside characters gives null rather than throwing.
            get { return this.currentCharacter >= 0 && this.currentCharacter < this.characters.Count ? this.characters[this.currentCharacter].person : null; }
        }

        public void SetOwnerDeck(string deckID)
        {
            this.deck = deckID;
        }

        public void SetCompleted(bool completed)
        {
            this.completed = completed;
        }

        public Graph GetStageGraph(string name)
        {
            StageEntry entry = this.stages.Find(x => x.name == name);
            return entry != null ? entry.graph : null;
        }

        public string GetStageName(Graph graph)
        {
            StageEntry entry = this.stages.Find(x => x.graph == graph);
            return entry != null ? entry.name : null;
        }

        public void Initialize(IBBContext context)
        {
            this.context = context;
            if (this.evaluator == null)
                this.evaluator = new EvalEngine();
            // A stage name that is already set is kept; an empty one falls back to the first
            // stage.
            if (string.IsNullOrEmpty(this.currentStage) && this.stages.Count > 0)
                this.currentStage = this.stages[0].name;

            foreach (StageEntry entry in this.stages)
            {
                entry.graph.parentStory = this;
                entry.graph.evaluator = this.evaluator;
                // Each graph gets its own preprocessor and so its own wildcards, while the
                // variables are shared through the one evaluator.
                entry.graph.preprocessor = new TextPreprocessor(this.evaluator);
                entry.graph.Initialize();
            }
        }

        public void Bind(IBBContext context)
        {
            this.context = context;
            this.stages.ForEach(x => x.graph.Bind(context));
        }

        /* The current stage starts from its root unless it stands somewhere already. */
        public void Begin()
        {
            // stage is null when currentStage names no entry, so a valid stage must be set before
            // this is called.
            Graph stage = this.stage;
            if (stage.current == null)
                stage.current = stage.root;
        }

        public void Reset(bool hardReset)
        {
            this.stages.ForEach(x => x.graph.Reset());
            this.currentStage = this.stages.Count > 0 ? this.stages[0].name : null;
            this.currentCharacter = 0;
            if (hardReset)
                this.completed = false;

            // Dropping the evaluator makes Initialize build a new one, so every variable starts
            // over. Constants are attached to the new evaluator only when Bind runs again.
            this.evaluator = null;
            this.Initialize(this.context);
        }

        public void OnFlowEnded()
        {
            // Reached from a stage graph whose flow ended with no root left to resume.
            this.completed = true;
        }
    }
}
