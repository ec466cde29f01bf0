using XNode;
using LORNEREX;
using SimpleJSON;
using UnityEngine;
using org.mariuszgromada.math.mxparser;

namespace QuestNodes
{
    /// <summary>
    /// Nodes linked to a quest's requirement ports; a quest is met only when every linked one
    /// reports fulfilled.
    /// </summary>
    public abstract class IQuestRequirement : IQuestNode
    {
        /// <summary>
        /// 
        /// Checks whether the current quest requirement has been fulfilled.
        /// 
        /// </summary>
        /// <returns>Quest requirement fulfilled</returns>
        public abstract bool IsFulfilled();

        public abstract string GetDescription();
    }

}
