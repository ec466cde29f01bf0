/*
 * Node that resets, increments or decrements a named variable in the evaluator and then continues
 * through next, both during prewarm and in normal play.
 */
using UnityEngine;
using LORNEREX.Nodes;
using XNode;
using LORNEREX;

using org.mariuszgromada.math.mxparser;


namespace OperationNodes
{
    public class CounterNode : EvalNode
    {

        public enum CounterOp
        {
            Reset,
            Increment,
            Decrement
        }

        [Input] public Link previous;
        public string counterName;
        public CounterOp operation;
        [Output] public Link next;


        public override void Trigger(bool prewarm)
        {
            DoCounterOp();
            Propagate(GetOutputPort("next"), prewarm);
        }


        void DoCounterOp()
        {
            // A missing variable counts as 0, so the first Increment creates it with value 1.
            int counter = 0;
            EvalEngine evaluator = graph.parentStory != null ? graph.parentStory.evaluator : graph.evaluator;
            Argument arg = evaluator.GetVariable(counterName);
            if (arg != null)
            {
                // The cast to int truncates toward zero, so a stored 2.7 becomes 2 before the
                // operation is applied.
                counter = (int)arg.getArgumentValue();
            }
            switch (operation)
            {
                case CounterOp.Increment:
                    counter += 1;
                    break;
                case CounterOp.Decrement:
                    counter -= 1;
                    break;
                case CounterOp.Reset:
                    counter = 0;
                    break;
            }
            // The value is written back even for Reset, so the variable exists after any
            // operation.
            evaluator.SetVariable(counterName, counter);
        }

    }
}
