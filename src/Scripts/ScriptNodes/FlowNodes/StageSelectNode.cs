/*
 * Node that routes flow by the evaluator's "stage" variable, as set by StageSetNode. It follows
 * the port of the first StageInfo whose value equals that variable. A missing variable is treated
 * as 0 after a warning.
 */
using System.Collections.Generic;
using XNode;
using LORNEREX.Nodes;
using UnityEngine;
using LORNEREX;

namespace FlowNodes
{
    public class StageSelectNode : INode
    {

        /// <summary>
        /// Maps one integer stage value to the name of the output port taken for it.
        /// </summary>
        [System.Serializable]
        public class StageInfo
        {
            public string portName;
            public int value;
        }

        [Input] public Link previous;
        public List<StageInfo> stages = new List<StageInfo>();


        protected override void Init()
        {
            base.Init();
            name = "Stage Select";
        }


        public override void Trigger(bool prewarm)
        {
            NodePort activeOutput = null;
            try
            {
                int variable = 0;
                EvalEngine evaluator = graph.parentStory != null ? graph.parentStory.evaluator : graph.evaluator;
                var arg = evaluator.GetVariable("stage");
                if (arg == null)
                {
                    Debug.LogWarning("[StageSelectNode] Cannot find \"stage\" variable.");
                }
                else
                {
                    // The cast truncates the variable's value toward zero.
                    variable = (int)arg.getArgumentValue();
                }
                // The first match wins. For example, with stage 2 and entries valued 1, 2, 2, the
                // second entry's port is used; with no match, Propagate receives null.
                for (int i=0; i<stages.Count; ++i)
                {
                    if (variable == stages[i].value)
                    {
                        activeOutput = GetOutputPort(stages[i].portName);
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[ConditionNode] Cannot evaluate condition: " + e.Message + "\n" + e.StackTrace);
            }

            Propagate(activeOutput, prewarm);
        }
    }
}
