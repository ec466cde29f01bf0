/*
 * Base class for challenge story nodes that can express their own position as a StoryNodeRef, so
 * challenge state can be saved and the node found again on load.
 */
using UnityEngine;

namespace ContentNodes
{
    public abstract class IChallengeNode : LORNEREX.Nodes.INode
    {
        protected IChallengeNode()
        {
        }

        /// <summary>
        /// Returns null with a warning when the graph has no parent story. nodeIdx comes from
        /// IndexOf and is -1 if the node is not in graph.nodes.
        /// </summary>
        public GARROTIX.StoryNodeRef GetRef()
        {
            var newRef = new GARROTIX.StoryNodeRef();

            var story = graph.parentStory;
            if(story == null)
            {
                Debug.LogWarning("[IChallengeNode] Cannot create ref. Not belonging to a story.");
                return null;
            }

            newRef.deck         = story.deck;
            newRef.story        = story.name;
            newRef.stage        = story.GetStageName(graph);
            newRef.nodeIdx      = graph.nodes.IndexOf(this);

            return newRef;
        }
    }
}
