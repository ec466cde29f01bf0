using SimpleJSON;
using XNode;

namespace LORNEREX.Nodes
{
    /* The base of every script node: a node reached by the flow is triggered; in prewarm it only moves the flow's
       position (graph.current), as far as the next decision, without showing or sending anything. */
    [System.Serializable]
    public abstract class INode : Node
    {
        [System.Serializable]
        public class Link
        {
        }

        [System.Serializable]
        public class BoolLink : Link
        {
            public bool value;
        }

        public new Graph graph
        {
            get { return base.graph as Graph; }
        }

        public virtual void Trigger(bool prewarm)
        {
        }

        /* Moves the flow to the node behind the port (and runs it, unless in prewarm); no node there ends the flow. */
        protected void Propagate(NodePort port, bool prewarm = false)
        {
            NodePort target = port != null ? port.Connection : null;
            INode next = target != null ? target.node as INode : null;
            if (next == null)
            {
                this.graph.OnFlowEnded();
                return;
            }

            this.graph.current = next;
            if (!prewarm)
                next.Trigger(false);
        }

        public virtual void Reset()
        {
        }

        public virtual JSONNode ToJSON()
        {
            return new JSONClass();
        }

        public virtual void FromJSON(JSONNode root)
        {
        }
    }

    /* A node under which branches run: told when one runs out; false once it has moved on past its last. */
    public interface IRoot
    {
        bool OnFlowEnded();
    }
}
