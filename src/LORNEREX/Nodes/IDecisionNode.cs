/*
 * A node told which of two answers was chosen, with GetMods giving values per answer.
 */
using System.Collections.Generic;

namespace ContentNodes
{
    public interface IDecisionNode
    {
        void OnDecision(bool right);
        List<int> GetMods(bool forgive);
    }
}
