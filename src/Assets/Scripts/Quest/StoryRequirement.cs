/*
 * A quest requirement node that is fulfilled once the story it references is marked completed. Its
 * description text is written in the editor.
 */
using UnityEngine;
using LORNEREX;
using XNode;
using GARROTIX;

namespace QuestNodes {
    [CreateNodeMenu("QuestNode/Requirement/Story")]
    public class StoryRequirement : IQuestRequirement {

        [Input(ShowBackingValue.Unconnected, ConnectionType.Multiple)] public Link enter;

        [TextArea]
        public string description;

        /* What story must be completed? */
        public Story story;

        protected override void Init()
        {
            base.Init();
            name = "Story";
        }

        public override bool IsFulfilled()
        {
            // Needs story to be assigned on the node; the completed flag is read each time, with
            // nothing cached.
            return story.completed;
        }

        public override string GetDescription()
        {
            return description;
        }
    }
}
