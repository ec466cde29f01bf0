/*
 * Truth-table router. Each LOutput lists the bool expected on every input port, in the same order
 * as inputs, and the first output whose whole list matches the current input values is taken. With
 * no inputs, or when no output matches, flow goes to defaultExit.
 */
using System.Collections.Generic;
using XNode;
using LORNEREX.Nodes;
using UnityEngine;
using LORNEREX;

using org.mariuszgromada.math.mxparser;

namespace OperationNodes
{
    public class LogicNode : INode
    {

        [System.Serializable]
        public class LInput
        {
            public string portName;
            public bool value;
        }

        [System.Serializable]
        public class LOutput
        {
            public string portName;
            /// <summary>
            /// Indexed in step with inputs, so it needs at least inputs.Count entries.
            /// </summary>
            public List<bool> valueSet = new List<bool>();
        }

        [Input] public Link entry;
        public List<LInput> inputs = new List<LInput>();
        public List<LOutput> outputs = new List<LOutput>();
        [Output] public Link defaultExit;


        protected override void Init()
        {
            base.Init();
            name = "Logic";
        }

        public override object GetValue(NodePort port)
        {
            return "Logic";
        }


        public override void Trigger(bool prewarm)
        {
            NodePort activeOutput = null;

            if (inputs.Count == 0)
            {
                activeOutput = GetOutputPort("defaultExit");
            }
            else
            {
                bool satisfied = false;
                // Outputs are tried in list order, and the first full match wins.
                for (int o=0; o<outputs.Count; ++o)
                {
                    LOutput output = outputs[o];
                    // For example, with inputs A=true and B=false, an output with valueSet [true,
                    // false] matches, while [true, true] fails at B and the next output is tried.
                    satisfied = true;
                    for (int i=0; i<inputs.Count; ++i)
                    {
                        NodePort input = GetInputPort(inputs[i].portName);
                        var value = input.GetInputValue<bool>();
                        if (value != output.valueSet[i])
                        {
                            satisfied = false;
                            break;
                        }
                    }
                    if (satisfied)
                    {
                        activeOutput = GetOutputPort(output.portName);
                        break;
                    }
                }
                // With an empty outputs list, satisfied stays false, so that case also lands here.
                if (!satisfied)
                {
                    activeOutput = GetOutputPort("defaultExit");
                }
            }
            Propagate(activeOutput, prewarm);
        }
    }
}
