using UnityEngine;

namespace ContentNodes
{
    public abstract class IChallengeNode : LORNEREX.Nodes.INode
    {
        protected IChallengeNode()
        {
        }

        public GARROTIX.StoryNodeRef GetRef()
        {
            var newRef = new GARROTIX.StoryNodeRef();

            var deck = graph.parentStory;
            if(deck == null)
            {
                Debug.LogWarning("[IChallengeNode] Cannot create ref. Not belonging to a story.");
                return null;
            }

            newRef.deck         = deck.deck;
            newRef.story        = deck.name;
            newRef.stage        = deck.GetStageName(graph);
            newRef.nodeIdx      = graph.nodes.IndexOf(this);

            return newRef;
        }
    }
}
