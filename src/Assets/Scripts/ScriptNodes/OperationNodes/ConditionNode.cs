/*
 * Branching node that evaluates its condition string and follows onTrue for any nonzero, non-NaN
 * result and onFalse otherwise. It uses the parent story's evaluator when there is one, or else
 * the graph's own. An exception during evaluation also routes to onFalse, after a warning.
 */
using UnityEngine;
using XNode;
using LORNEREX;
using org.mariuszgromada.math.mxparser;

namespace OperationNodes
{
    public class ConditionNode : EvalNode
    {

        [Input] public Link previous;
        public string condition;
        [Output] public Link onTrue;
        [Output] public Link onFalse;


        public override object GetValue(NodePort port)
        {
            return condition;
        }


        public override void Trigger(bool prewarm)
        {
            NodePort activeOutput = null;
            try
            {
                EvalEngine evaluator = graph.parentStory != null ? graph.parentStory.evaluator : graph.evaluator;
                double res = evaluator.Evaluate(condition);
                // For example, 2 or -1 gives true, while 0 or NaN gives false.
                bool overall = (res != 0 && !double.IsNaN(res));
                graph.context.OnLog("Evaluate: " + condition + " is " + res);
                if (overall)
                {
                    activeOutput = GetOutputPort("onTrue");
                }
                else
                {
                    activeOutput = GetOutputPort("onFalse");
                }
            }
            catch (System.Exception e)
            {
                // This only warns; flow still continues down onFalse.
                Debug.LogWarning("[ConditionNode] Cannot valuate condition: " + e.Message);
                activeOutput = GetOutputPort("onFalse");
            }

            Propagate(activeOutput, prewarm);
        }

    }

}
