/*
 * A quest graph node that, when triggered, sends a DeckEvent carrying a deck name and an action to
 * the quest graph's context. The context decides what that event does. The prewarm flag is
 * ignored.
 */
using UnityEngine;
using XNode;
using LORNEREX;

namespace QuestNodes {
    [CreateNodeMenu("QuestNode/Trigger/Deck")]
    public class DeckTrigger : IQuestTrigger {

        [Input(ShowBackingValue.Unconnected, ConnectionType.Multiple)] public Link enter;

        /// <summary>
        /// Add is the only action defined.
        /// </summary>
        public enum DeckAction {
            Add,
        }

        public string deckName;

        public DeckAction deckAction;

        public override void Trigger(bool prewarm)
        {
            graph.context.OnEvent(new DeckEvent(deckName, deckAction));
        }
    }

    public class DeckEvent : LORNEREX.IBBEvent {

        public DeckEvent(string name, DeckTrigger.DeckAction action)
        {
            this.name = name;
            this.action = action;
        }

        public string name { get; protected set; }
        public DeckTrigger.DeckAction action { get; protected set; }
    }
}
