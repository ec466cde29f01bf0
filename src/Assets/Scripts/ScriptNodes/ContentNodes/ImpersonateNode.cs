/*
 * Graph node that makes the parent story speak as a chosen character before flow continues. During
 * prewarm it sets the story's current character directly and propagates at once. Otherwise it
 * checks the index, and if a switch is needed it raises an ImpersonateEvent and waits for the
 * handler to call OnCharacterSwitched, which then propagates to next. When the story is already on
 * that character it propagates immediately.
 */
using LORNEREX;
using LORNEREX.Nodes;
using ScriptNodes;
using UnityEngine;
using XNode;

namespace ContentNodes
{
    public class ImpersonateNode : INode
    {

        [Input] public Link previous;
        [Output] public Link next;
        /// <summary>
        /// -1 means no character is chosen. Outside prewarm it fails the range check and is logged;
        /// during prewarm it is stored as is.
        /// </summary>
        public int characterIdx = -1;

        protected override void Init()
        {
            base.Init();
            name = "Impersonate";
        }


        public override void Trigger(bool prewarm)
        {
            // Set before any early return, so the graph points here even when flow stops.
            graph.current = this;
            if (prewarm)
            {
                if (graph.parentStory != null)
                    graph.parentStory.currentCharacter = characterIdx;
                Propagate(GetOutputPort("next"), prewarm);
                return;
            }

            if (graph.parentStory == null)
            {
                graph.context.OnLog("[ImpersonateNode] No parent story to impersonate on.");
                return;
            }

            Story story = graph.parentStory;
            // A story with no characters ends the flow here without a log or propagation.
            if (story.characters.Count == 0)
            {
                return;
            }
            else
            {
                if (characterIdx < 0 || characterIdx >= story.characters.Count)
                {
                    graph.context.OnLog("[ImpersonateNode] Invalid character index: " + characterIdx);
                    return;
                }
                // The handler of the event is expected to call OnCharacterSwitched, or the flow
                // stops at this node.
                if (story.currentCharacter != characterIdx)
                {
                    // switch story character
                    graph.context.OnEvent(new ImpersonateEvent(this));
                    // Go check OnCharacterSwitched()
                }
                else
                {
                    OnCharacterSwitched();
                }
            }
        }


        /// <summary>
        /// 
        /// Continues the flow once the story character has been switched to characterIdx.
        /// 
        /// </summary>
        public void OnCharacterSwitched()
        {
            Propagate(GetOutputPort("next"), prewarm: false);
        }


        public override void Reset()
        {
            base.Reset();
        }
    }
}
