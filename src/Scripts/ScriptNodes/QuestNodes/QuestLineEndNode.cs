/*
 * Terminal quest node. Triggering it only makes it the graph's current node, which is the
 * condition ForceComplete's loop waits for.
 */
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine;
using XNode;

namespace QuestNodes
{
    public class QuestLineEndNode : IQuestNode
    {

        [Input] public Link finish;


        protected override void Init()
        {
            base.Init();
            name = "End";
        }


        public override void Trigger(bool prewarm)
        {
            graph.current = this;
        }


    }
}
