using System.Collections.Generic;
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine;
using XNode;

namespace ContentNodes
{
    /// <summary>
    /// Plays its stream branches one at a time in list order, then leaves through exit once
    /// OnFlowEnded runs past the last one.
    /// </summary>
    public class StreamNode : INode, IRoot
    {
        [System.Serializable]
        public class StreamElement
        {
            public string portName;
        }

        [Input] public Link entry;
        public List<StreamNode.StreamElement> stream = new List<StreamElement>();
        [Output] public Link exit;

        private int lastPlayedBranch;

        protected override void Init()
        {
            base.Init();
            name = "Stream";
        }

        public override object GetValue(NodePort port)
        {
            return "Stream";
        }

        public override void Trigger(bool prewarm)
        {
            // Pushed before the first branch starts, so the roots stack already holds this node
            // while that branch runs.
            graph.roots.Push(this);

            // Every trigger restarts from the first branch.
            lastPlayedBranch = 0;
            Advance(prewarm);
        }

        private void Advance(bool prewarm)
        {
            NodePort activeOutput = null;
            // With an empty stream activeOutput stays null and exit is not taken here.
            if (stream.Count > 0 && lastPlayedBranch < stream.Count)
            {
                activeOutput = GetOutputPort(stream[lastPlayedBranch].portName);
            }
            Propagate(activeOutput, prewarm);
        }

        /// <summary>
        /// 
        /// This method is called by child branches when their flow has been exhausted.
        /// The next alternative -if it exists- is triggered, or this node ends its flow 
        /// moving to the exit port if this was the last alternative.
        /// Returns whether this wasn't the last element in this node's stream.
        /// 
        /// </summary>
        /// <returns></returns>
        public bool OnFlowEnded()
        {
            // Example with 3 elements: the calls after branches 0 and 1 move to 1 and 2; the third
            // reaches 3 and leaves through exit.
            lastPlayedBranch += 1;
            if (lastPlayedBranch >= stream.Count)
            {
                // no branch left to trigger: advance
                NodePort activeOutput = GetOutputPort("exit");
                Propagate(activeOutput, prewarm: false);
                return false;
            }

            Advance(prewarm: false);
            return true;
        }


        public override void Reset()
        {
            base.Reset();
            lastPlayedBranch = 0;
        }
    }
}
