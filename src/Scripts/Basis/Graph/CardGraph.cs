using System;

using SimpleJSON;
using UnityEngine;

using LORNEREX;
using ScriptNodes;
using SOLDANO;

namespace GARROTIX
{
    [Serializable()]
    [CreateAssetMenu(menuName = "GARROTIX/Card Graph", fileName = "Card")]
    public class CardGraph : Graph
    {
        [Space(20)]
        public int initialWeight;

        [Space(5)]
        public PersonData character;
        public Sprite charPortrait;
        public PersonSoundData voice;

        public CardViewType viewType;
        public Faction faction;

        public string deck { get; protected set; }

        public void SetOwnerDeck(string deckID)
        {
            this.deck = deckID;
        }

        /// <summary>
        /// Begin the card script's execution.
        /// </summary>
        public void Begin()
        {
            this.context.OnLog("[CardGraph Started]");
            // Runs nodes until one waits for input (a decision or callback card) or the flow ends.
            // Each Trigger must move current on, or this loop never returns.
            while (this.current != null && !(this.current is ContentNodes.IDecisionNode) && !(this.current is ContentNodes.CallbackCardNode))
            {
                this.current.Trigger(true);
            }
        }

        /// <summary>
        /// Apply a decision option and run the graph.
        /// </summary>
        /// <param name="right">A value indicating whether right-side should be chosen. False will choose left-side.</param>
        public void Advance(bool right)
        {
            if (!this.current)
            {
                Debug.LogWarning("[CardGraph] No current card to apply decision to...");
                return;
            }

            // Only decision nodes accept a choice; any other node leaves the graph where it is.
            if (this.current is ContentNodes.IDecisionNode)
            {
                var decisionNode = this.current as ContentNodes.IDecisionNode;
                decisionNode.OnDecision(right);
            }
            else
            {
                Debug.LogWarning("[CardGraph] Current node is not a decision node.");
            }
        }

        /// <summary>
        /// Method called at the end of the graph execution.
        /// </summary>
        public override void OnFlowEnded()
        {
            base.OnFlowEnded();
            this.context.OnLog("[CardGraph Ended]");
        }

        /// <summary>
        /// Serialize Blackboard contents to a JSON node.
        /// </summary>
        /// <returns></returns>
        public override JSONNode ToJSON()
        {
            var root = base.ToJSON();

            root["specialID"] = base.name;

            // The blackboard cache is written only when an evaluator exists.
            if (this.evaluator != null)
            {
                root["bbCache"] = this.evaluator.GetJSONCache();
            }

            return root;
        }

        /// <summary>
        /// Load Blackboard contents from a JSON node.
        /// </summary>
        /// <param name="root"></param>
        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);
            // The evaluator is used without a check, so it must exist before loading; base state
            // is restored first.
            this.evaluator.LoadJSONCache(root["bbCache"]);
        }
    }
}
