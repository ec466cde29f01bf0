/*
 * Node that raises a named StringEvent through the graph context and then continues to next.
 * StringEvent only carries the name.
 */
using UnityEngine;
using XNode;
using LORNEREX;
using LORNEREX.Nodes;

namespace ScriptNodes
{
    [System.Serializable]
    public class EventNode : INode
    {

        [Input] public Link previous;
        public string eventName;
        [Output] public Link next;

        protected override void Init()
        {
            base.Init();
            name = "Event";
        }


        public override object GetValue(NodePort port)
        {
            return eventName;
        }


        public override void Trigger(bool prewarm)
        {
            // Prewarm only records this node as current and stops, without firing the event or
            // propagating.
            if (prewarm)
            {
                graph.current = this;
                return;
            }

            // An empty or null name skips the event but still propagates.
            if (!string.IsNullOrEmpty(eventName))
            {
                // OnEvent returning false means no handler took the event; flow continues either
                // way.
                if (!graph.context.OnEvent(new StringEvent(eventName)))
                {
                    graph.context.OnLog("[EventNode] Event " + eventName + " not consumed.");
                }
            }
            Propagate(GetOutputPort("next"), prewarm);
        }
    }

    public class StringEvent : IBBEvent
    {

        public StringEvent(string eventID)
        {
            this.eventID = eventID;
        }

        public string eventID { get; protected set; }

    }

}
