/*
 * Abstract base that marks nodes belonging to a quest graph; it adds no members.
 */
using LORNEREX.Nodes;
using XNode;

namespace QuestNodes
{

    [System.Serializable]
    public abstract class IQuestNode : INode
    {
        
    }
    
}
