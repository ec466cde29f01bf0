/*
 * Terminal node that switches the parent story to a named stage. It records the stage name, clears
 * the stage graph's current node, rebinds that graph to its existing context, and then triggers
 * whatever node Bind set as current. The node has no output, so flow in this graph ends here.
 */
using UnityEngine;

using LORNEREX.Nodes;
using XNode;
using LORNEREX;

namespace FlowNodes
{
    public class StageNode : INode
    {

        [Input] public Link enter;
        public string stage;


        protected override void Init()
        {
            base.Init();
            name = "Stage";
        }


        public override void Trigger(bool prewarm)
        {
            if (graph.parentStory == null)
            {
                graph.context.OnLog("[StageNode] No parent story to switch stage on.");
                return;
            }

            Story story = graph.parentStory;
            // When the story is already on this stage, the node returns without rebinding, and
            // flow stops.
            if (story.currentStage == stage)
            {
                // Don't reload the same stage
                return;
            }

            try
            {
                story.currentStage = stage;
                // Cleared before Bind, so the check below only triggers a node that Bind itself
                // made current.
                story.stage.current = null;
                story.stage.Bind(story.stage.context);
                if (story.stage.current != null)
                {
                    story.stage.current.Trigger(prewarm);
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged and not rethrown.
                graph.context.OnLog("[StageNode] Cannot trigger next stage: " + stage + " - " + e.Message);
            }
        }

    }

}
