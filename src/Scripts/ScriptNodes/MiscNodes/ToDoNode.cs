using UnityEngine;
using LORNEREX.Nodes;
using LORNEREX;
using XNode;

namespace MiscNodes
{
    [System.Serializable, NodeTint("#FF00FF")]
    public class ToDoNode : INode
    {

        [Input] public Link enter;
        [TextArea] public string comment;
        [Output] public Link exit;


        public override void Trigger(bool prewarm)
        {
            // Only logs the note and passes straight through, in prewarm as well.
            graph.context.OnLog("[ToDo] " + comment);
            Propagate(GetOutputPort("exit"), prewarm);
        }

    }
}
