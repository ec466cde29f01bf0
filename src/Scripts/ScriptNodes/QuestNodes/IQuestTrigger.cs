/*
 * Abstract base for action nodes that a QuestNode triggers when claimed.
 */
using XNode;
using UnityEngine;

namespace QuestNodes
{
    public abstract class IQuestTrigger : IQuestNode
    {
        
    }

}
