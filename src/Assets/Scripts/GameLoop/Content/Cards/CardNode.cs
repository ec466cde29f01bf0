using UnityEngine;
using System.Collections.Generic;
using XNode;
using LORNEREX.Nodes;
using SimpleJSON;
using LORNEREX;
using GARROTIX;

namespace ContentNodes
{
    /// <summary>An input node for the Graph which allows the Graph to get data from the user, then pass data into its outputs</summary>
    [System.Serializable]
    public class CardNode : LORNEREX.Nodes.INode, IDecisionNode
    {
        /// <summary>
        /// Maps positions 0 to 6 of the modifier lists to old category ids for GetMods. Position 7
        /// has no entry here; ConfessionCard reads it as the gold modifier.
        /// </summary>
        public static Dictionary<int, string> idxToCategoryName = new Dictionary<int, string>
        {
              {0, "Lust"},
              {1, "Gluttony"},
              {2, "Avarice"},
              {3, "Sloth"},
              {4, "Wrath"},
              {5, "Envy"},
              {6, "Pride"},
        };

        /// <summary>represents Enter input</summary>
        [XNode.Node.Input(backingValue = XNode.Node.ShowBackingValue.Unconnected, connectionType = XNode.Node.ConnectionType.Multiple)]
        public Link enter;

        /// <summary>represents direct connection to given card subject values (optional)</summary>
        [XNode.Node.Output(backingValue = XNode.Node.ShowBackingValue.Never, connectionType = ConnectionType.Multiple)]
        public BoolLink valueLink;

        // ========== CONTENT ========== 

        /// <summary>the line the player reads in the confession - may use formatting and a preprocessor</summary>
        [TextArea]
        public string line;

        /// <summary>the answer on the left (punish) - may use formatting and a preprocessor</summary>
        public string leftAnswer;

        /// <summary>the answer on the right (forgive) - may use formatting and a preprocessor</summary>
        public string rightAnswer;

        /// <summary>LEFT output</summary>
        [XNode.Node.Output(backingValue = XNode.Node.ShowBackingValue.Never, connectionType = XNode.Node.ConnectionType.Multiple)]
        public Link left;

        /// <summary>RIGHT output</summary>
        [XNode.Node.Output(backingValue = XNode.Node.ShowBackingValue.Never, connectionType = XNode.Node.ConnectionType.Multiple)]
        public Link right;

        // ========== MODIFIERS ==========

        /// <summary>Modifier values for when the player punishes the confessn</summary>
        public List<int> leftModifiers = new List<int>(new int[8]); // Array isn't serializable
        /// <summary>Modifier values for when the player forgives the confession</summary>
        public List<int> rightModifiers = new List<int>(new int[8]); // Array isn't serializable

        /// <summary>
        /// Sent with the CardNodeEvent when the player decides.
        /// </summary>
        public string receipt;

        /// <summary>the last decision taken by the player (true for right)</summary>
        public bool lastDecision;

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        public CardNode() { }


        /// <summary>returns preprocessed line</summary>
        public string GetLine() { return graph.preprocessor.Run(line); }

        /// <summary>returns preprocessed left answer</summary>
        public string GetLeft() { return graph.preprocessor.Run(leftAnswer); }

        /// <summary>returns preprocessed right answer</summary>
        public string GetRight() { return graph.preprocessor.Run(rightAnswer); }

        protected override void Init()
        {
            base.Init();
            // Display name of the node.
            name = "Card";
        }

        // Return the correct value of an output port when requested
        /// <summary>value resolve callback - must be overriden</summary>
        public override object GetValue(NodePort port)
        {
            // Every output port, including left and right, resolves to the last decision.
            return lastDecision;
        }

        /// <summary>entry point when node is reached by graph</summary>
        public override void Trigger(bool prewarm)
        {
            // Set before the event is raised so handlers see this card as current.
            graph.current = this;
            // A prewarm only marks the card current and raises no view event.
            if (!prewarm)
            {
                ConfessionViewEvent evt = new ConfessionViewEvent(this, null);
                graph.context.OnEvent(evt);
            }
        }

        /// <summary>signals that player has made a decision</summary>
        public void OnDecision(bool right)
        {
            lastDecision = right;
            // Mirrors the decision onto valueLink so nodes reading through it see it.
            valueLink.value = right;

            List<int> modifiers = !right ? leftModifiers : rightModifiers;
            CardNodeEvent evt = new CardNodeEvent(modifiers, receipt);
            // The graph only advances if the context accepts the event; otherwise it stays on this
            // card.
            if (graph.context.OnEvent(evt))
            {
                NodePort nextPort = null;
                if (!right) {
                    nextPort = GetOutputPort("left");
                }
                else
                {
                    nextPort = GetOutputPort("right");
                }
                Propagate(nextPort, false);
            }
        }

        /// <summary>gets modifiers realigned to the card categories instead of the node order</summary>
        /// <param name="forgive">if true, the player has chosen to forgive - false for punish</param>
        public List<int> GetMods(bool forgive)
        {
            // Only seven slots, so the gold value at position 7 is dropped. A category that cannot
            // be found leaves its slot at 0.
            List<int> mods = new List<int>(new int[7]); // Create 7 entries by default
            DeadlySins deadlySins = Game.Get().sins;

            for (int i = 0; i < 7; i++) {
                // Match the 7 categories to the ID
                string id = idxToCategoryName[i];
                // Node position i is converted to the old id, then to a category object.
                DeadlySinCategory category = deadlySins.GetCategoryByOldId(id);

                // Find the index in the source array
                int idx = -1;
                // idx is where that category sits in deadlySins.categories. Example: if Wrath
                // (node position 4) is categories[1], rightModifiers[4] goes to mods[1]. Writing
                // into mods assumes categories has no more than seven entries.
                for (int j = 0; j < deadlySins.categories.Length; j++) {
                    if (category == deadlySins.categories[j]) {
                        idx = j;
                        break;
                    }
                }

                if (idx == -1) {
                    Debug.LogWarning("[CardNode] Cannot find category: " + id);
                    continue;
                }

                // Set the source into the new index
                if (forgive) {
                    mods[idx] = rightModifiers[i];
                } else {
                    mods[idx] = leftModifiers[i];
                }
            }

            return mods;
        }

        // state-related callbacks
        #region State
        /// <summary>reset by graph.Refresh, used for cyclic graphs that should always fetch fresh values</summary>
        public override void Reset()
        {
            base.Reset();
            lastDecision = false;
            // valueLink may be null here.
            if (valueLink != null) valueLink.value = false;
        }

        /// <summary>serialization for saving and loading from/to JSON</summary>
        /// <returns>JSON we should save on the database</returns>
        public override JSONNode ToJSON()
        {
            // Only lastDecision is added; valueLink.value is not saved.
            JSONNode root = base.ToJSON();

            // Save specific variables
            root["lastDecision"].AsBool = lastDecision;
            // End

            return root;
        }

        /// <summary>deserialization from JSON</summary>
        /// <param name="root">the JSON loaded from DB</param>
        public override void FromJSON(JSONNode root)
        {
            base.FromJSON(root);

            // Import values from new root
            lastDecision = root["lastDecision"].AsBool;
        }
        #endregion
    }
}
