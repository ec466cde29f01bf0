/*
 * Whisper that shows a PreemptChallengeNode's text and reports the outcome back to that node.
 * OnWhisperPreempted resolves the node as a success and OnWhisperNotPreempted as a failure.
 * ChallengeManager calls the latter for every whisper still pending at day end.
 */
using UnityEngine;


namespace GARROTIX
{
    public class PreemptChallengeWhisper : IWhisper
    {
        public PreemptChallengeWhisper(ContentNodes.PreemptChallengeNode node)
        {
            this.node = node;
        }

        public ContentNodes.PreemptChallengeNode node { get; protected set; }

        public override string GetMessage()
        {
            return node.whisper;
        }

        public void OnWhisperPreempted()
        {
            node.OnChallengeResult(true);
        }

        public void OnWhisperNotPreempted()
        {
            node.OnChallengeResult(false);
        }
    }
}
