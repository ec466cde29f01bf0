/*
 * Graph asset that holds a quest line running from a QuestLineStartNode to a QuestLineEndNode,
 * with current retyped as IQuestNode. Initialize finds the start and end nodes, points current at
 * start and triggers it, which propagates toward the first quest. GetQuest steps off a start node
 * before returning the current node as a QuestNode. ForceComplete repeatedly completes and claims
 * quests until current reaches end.
 */
using QuestNodes;
using SimpleJSON;
using UnityEngine;
using XNode;

namespace LORNEREX
{
    [System.Serializable, CreateAssetMenu(menuName="LORNEREX/QuestGraph", fileName="New QuestLine")]
    public class QuestGraph : Graph
    {

        public QuestLineStartNode start { get; protected set; }
        public new IQuestNode current
        {
            get
            {
                // Gives null when the base current node is not an IQuestNode.
                return base.current as IQuestNode;
            }
            set
            {
                base.current = value;
            }
        }
        public QuestLineEndNode end { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();

            // Only the first node of each type is used as start or end.
            start = nodes.Find(x => x is QuestLineStartNode) as QuestLineStartNode;
            end = nodes.Find(x => x is QuestLineEndNode) as QuestLineEndNode;

            current = start;
            start.Trigger(false);
        }


        /// <summary>
        /// 
        /// Returns the Quest the quest pointer is currently pointing at.
        /// If the quest pointer is on a QuestLineStartNode, try to advance it by one node and 
        /// return the new Quest.
        /// 
        /// </summary>
        /// <returns>The current quest</returns>
        public QuestNode GetQuest()
        {
            if (current is QuestLineStartNode)
            {
                current.Trigger(prewarm: false);
            }
            try
            {
                // The as cast gives null instead of throwing when current is not a QuestNode.
                return (current as QuestNode);
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        public override void Reset()
        {
            base.Reset();
            // Points back at start without triggering it; GetQuest steps forward on the next call.
            current = start;
        }

        public void ForceComplete()
        {
            // Claiming a quest calls its Advance, which moves current along exit; each pass
            // depends on that to eventually reach end.
            while(current != end)
            {
                QuestNode quest = GetQuest();
                quest.SetState(QuestNode.State.Completed);
                quest.SetState(QuestNode.State.Claimed);
            }
        }
    }
}
