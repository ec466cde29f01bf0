/*
 * Entry node of a quest line. Triggering it marks it as current and propagates through its start
 * port toward the first quest.
 */
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine;
using XNode;

namespace QuestNodes
{
    public class QuestLineStartNode : IQuestNode
    {

        [Output] public Link start;


        protected override void Init()
        {
            base.Init();
            name = "Start";
        }


        public override void Trigger(bool prewarm)
        {
            graph.current = this;
            Propagate(GetOutputPort("start"), prewarm);
        }

    }
}
