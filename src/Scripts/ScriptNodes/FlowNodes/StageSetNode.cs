/*
 * Node that writes its integer stage into the evaluator's "stage" variable, which StageSelectNode
 * reads, and then continues through exit.
 */
using UnityEngine;

using XNode;
using LORNEREX.Nodes;
using LORNEREX;

namespace FlowNodes
{
    public class StageSetNode : INode
    {

        [Input] public Link enter;
        public int stage;
        [Output] public Link exit;


        protected override void Init()
        {
            base.Init();
            name = "Stage";
        }


        public override void Trigger(bool prewarm)
        {
            EvalEngine evaluator = graph.parentStory != null ? graph.parentStory.evaluator : graph.evaluator;
            evaluator.SetVariable("stage", stage);
            Propagate(GetOutputPort("exit"), prewarm);
        }
    }
}
