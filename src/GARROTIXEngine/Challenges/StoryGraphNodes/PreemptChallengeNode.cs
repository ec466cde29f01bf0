/*
 * Story-graph node that queues a whisper and pauses the story until the whisper is resolved.
 * Trigger wraps the node in a PreemptChallengeWhisper, adds it to the challenge manager's
 * preemptions and ends the graph flow. OnWhisperPreempted reports success. ChallengeManager
 * reports failure at day end for any whisper still pending. OnChallengeResult then re-adds the
 * parent story as an instant situation and continues along the success or failed output.
 */
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine;
using XNode;

namespace ContentNodes
{
    [System.Serializable]
    public class PreemptChallengeNode : IChallengeNode
    {
        [Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple)] public Link enter;
        /// <summary>
        /// Text returned by PreemptChallengeWhisper.GetMessage.
        /// </summary>
        [TextArea] public string whisper;
        [Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)] public Link failed;
        [Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)] public Link success;
        
        public override void Trigger(bool prewarm)
        {
            graph.current = this;

            var whisperInject = new GARROTIX.PreemptChallengeWhisper(this);
            var game = Game.Get();

            // Insert dialog
            game.challenges.preemptions.Add(whisperInject);

            // terminate graph execution
            graph.context.OnEvent(new FlowEndEvent());
        }

        public void OnChallengeResult(bool success)
        {
            // Restore situation
            GARROTIX.SituationID situationId = new GARROTIX.SituationID
            {
                type = GARROTIX.ISituation.Type.Story,
                deckID = graph.parentStory.deck,
                id = graph.parentStory.name,
                payload = null,
                baseWeight = graph.parentStory.weight
            };

            // Trigger adds no situation of its own, so unlike the confession node there is nothing
            // to remove here; only the parent story is put back.
            Game.Get().situations.AddSituation(situationId, GARROTIX.SituationDealer.instantSituationWeight);

            if(success)
            {
                Propagate(GetOutputPort("success"), true);
            }
            else
            {
                Propagate(GetOutputPort("failed"), true);
            }
        }
    }
}
