/*
 * Graph node that holds the story until outside code reports back. Trigger makes it the graph's
 * current node and, unless prewarming, raises a CallbackCardEvent. Flow leaves through the exit
 * port only when CallbackFulfilled is called, which CallbackEngine does once its wait ends.
 */
using LORNEREX;
using LORNEREX.Nodes;
using GARROTIX;
using UnityEngine;
using XNode;


namespace ContentNodes
{
    public class CallbackCardNode : INode
    {
        [Input(backingValue = ShowBackingValue.Unconnected)]
        public Link enter;
        [TextArea]
        public string line;
        public string callbackID;
        [Output]
        public Link exit;

        protected override void Init()
        {
            base.Init();
            name = "Callback Card";
        }

        public override void Trigger(bool prewarm)
        {
            graph.current = this;

            if (prewarm)
                return;

            CallbackCardEvent cne = new CallbackCardEvent(this);
            graph.context.OnEvent(cne);
        }

        public void CallbackFulfilled()
        {
            NodePort exitPort = GetOutputPort("exit");
            Propagate(exitPort);
        }
    }
}
