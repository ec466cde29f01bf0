/*
 * A script graph that holds the flow's position (current), a stack of roots whose branches are
 * running, and a play count. Initialize creates a missing evaluator and preprocessor, and Bind
 * then hands them to the context for its constants and wildcards, so Initialize must come first.
 * When a branch runs out, OnFlowEnded resumes the innermost root. With no root left, it clears
 * current, marks the parent story completed and sends a FlowEndEvent.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using XNode;
using LORNEREX.Nodes;

namespace LORNEREX
{
    [System.Serializable]
    public class Graph : NodeGraph
    {
        public int timesPlayed;

        public IBBContext context { get; protected set; }
        public EvalEngine evaluator { get; set; }
        public TextPreprocessor preprocessor { get; set; }
        public Story parentStory { get; set; }
        public INode current { get; set; }
        public Stack<IRoot> roots { get; } = new Stack<IRoot>();

        /* The first node that no connection leads into. */
        public INode root
        {
            // Nodes are searched in list order. If there is no such INode the result is null, and
            // so is current after Initialize.
            get { return this.nodes.Find(x => x is INode && !x.Inputs.Any(p => p.IsConnected)) as INode; }
        }

        public virtual void Initialize()
        {
            if (this.evaluator == null)
                this.evaluator = new EvalEngine();
            if (this.preprocessor == null)
                this.preprocessor = new TextPreprocessor(this.evaluator);
            if (this.current == null)
                this.current = this.root;
        }

        public void Bind(IBBContext context)
        {
            this.context = context;
            context.AttachConstants(this.evaluator);
            context.AttachWildcards(this.preprocessor);
            if (this.current == null)
                this.current = this.root;
        }

        public virtual void Reset()
        {
            this.nodes.ForEach(x => (x as INode)?.Reset());
            this.current = null;
            this.roots.Clear();
            this.timesPlayed = 0;
        }

        /* A branch ran out: the innermost root goes on, or the whole flow ends. */
        public virtual void OnFlowEnded()
        {
            if (this.roots.Count > 0)
            {
                IRoot root = this.roots.Pop();
                // The root is pushed back only when it still has branches to run. Once it returns
                // false it is gone, and the next end reaches the root below it.
                if (root.OnFlowEnded())
                    this.roots.Push(root);
                return;
            }

            this.current = null;
            if (this.parentStory != null)
                this.parentStory.OnFlowEnded();
            this.context.OnEvent(new FlowEndEvent());
        }

        public virtual JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            // A null current gives index -1, which FromJSON reads back as null.
            root["current"].AsInt = this.nodes.IndexOf(this.current);
            root["timesPlayed"].AsInt = this.timesPlayed;

            JSONArray nodes = new JSONArray();
            // Other nodes get an empty object so that entry i still belongs to node i.
            this.nodes.ForEach(x => nodes.Add(x is INode ? (x as INode).ToJSON() : new JSONClass()));
            root["nodes"] = nodes;

            JSONArray roots = new JSONArray();
            foreach (IRoot r in this.roots)
                roots.Add(new JSONData(this.nodes.IndexOf(r as Node)));
            root["roots"] = roots;

            return root;
        }

        public virtual void FromJSON(JSONNode root)
        {
            int idx = root["current"].AsInt;
            this.current = idx >= 0 && idx < this.nodes.Count ? this.nodes[idx] as INode : null;
            this.timesPlayed = root["timesPlayed"].AsInt;

            JSONArray nodes = root["nodes"].AsArray;
            for (int i = 0; i < nodes.Count && i < this.nodes.Count; i++)
                (this.nodes[i] as INode)?.FromJSON(nodes[i]);

            this.roots.Clear();
            JSONArray roots = root["roots"].AsArray;
            // ToJSON lists the stack from top to bottom, so pushing from the last entry back puts
            // the first entry on top again.
            for (int i = roots.Count - 1; i >= 0; i--)
                this.roots.Push(this.nodes[roots[i].AsInt] as IRoot);
        }
    }
}
