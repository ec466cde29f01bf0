/*
 * Script-graph node that raises a game event. Trigger packs its type, id and ending fields into a
 * GameEventInterrupt and sends it, with the chosen loop point, to the graph context as a
 * GameEventEvent. That event's callback continues along the next output. In prewarm, Trigger only
 * clears graph.current. Interrupts reports whether the type is EndDay or EndGame, and
 * AfterInterrupt continues the flow directly.
 */
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine.Events;
using XNode;

namespace ScriptNodes
{
    public class GameEventNode : INode
    {
        public enum Type
        {
            None,
            Letter,
            EndDay,
            Popup,
            Improvement,
            EndGame,
            ParishUpgrade,
            BurnOnStake,
            /// <summary>
            /// ConfessionChallenge.OnDecision also schedules this type itself, outside any graph.
            /// </summary>
            ConfessionChallengeBanner,
        }

        [Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple)] public Link previous;
        [Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)] public Link next;
        public Type type;
        public GARROTIX.LoopInterrupts.Point point;
        public string id;
        public bool triggersEnding;
        public string endingID;

        protected override void Init()
        {
            base.Init();
            name = "GARROTIX Event";
        }

        public override object GetValue(NodePort port) 
        {
            return "GARROTIXEvent";
        }

        public override void Trigger(bool prewarm)
        {
            // graph.current is cleared before the prewarm check, so a prewarm run also leaves no
            // current node.
            graph.current = null;

            if(prewarm)
                return;

            var interrupt = new GARROTIX.GameEventInterrupt();
            interrupt.type = this.type;
            interrupt.id = this.id;
            interrupt.triggersEnding = triggersEnding;
            interrupt.endingId = endingID;

            var ev = new GameEventEvent(interrupt, this.point, () =>
            {
                Propagate(GetOutputPort("next"), false);
            });

            graph.context.OnEvent(ev);
        }

        public bool Interrupts()
        {
            return type == Type.EndDay || type == Type.EndGame;
        }

        public void AfterInterrupt()
        {
            Propagate(GetOutputPort("next"), false);
        }
    }
}
