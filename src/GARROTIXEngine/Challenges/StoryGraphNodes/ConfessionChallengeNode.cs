/*
 * Story-graph node that starts a confession challenge and later sends the story down its success
 * or failed output. Trigger builds a ConfessionChallenge from this node's fields and registers it
 * with the challenge manager. It then adds a Challenge situation keyed by challengeId with
 * drawWeight and ends the graph flow. ConfessionChallenge.OnDecision later calls
 * OnChallengeResult. That call removes the challenge situation, puts the parent story back as an
 * instant situation and propagates along the matching output.
 */
using LORNEREX;
using LORNEREX.Nodes;
using UnityEngine;
using XNode;

namespace ContentNodes
{
    [System.Serializable]
    public class ConfessionChallengeNode : IChallengeNode
    {
        [Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple)] public Link enter;

        public string challengeId;
        /// <summary>
        /// Defaults: 7 confessions, of which 5 must be forgiven and none punished.
        /// </summary>
        public int confessionCount = 7;
        public int forgiveRequirement = 5;
        public int punishRequirement;
        public int drawWeight = 20;
        public string punishMessage;
        public string forgiveMessage;

        [Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)] public Link failed;
        [Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)] public Link success;

        public override void Trigger(bool prewarm)
        {
            graph.current = this;
            var game = Game.Get();

            var data = game.challenges.confessionChallengeData;
            var sins = data.CreateSins(this.challengeId);

            GARROTIX.ConfessionChallenge confession = new GARROTIX.ConfessionChallenge(game);
            confession.Setup(challengeId, sins, this);

            // Adding the challenge to the manager's list makes it part of ChallengeManager.ToJSON.
            game.challenges.activeConfessionChallenges.Add(confession);

            // Inject situation
            GARROTIX.SituationID situationId = new GARROTIX.SituationID
            {
                type = GARROTIX.ISituation.Type.Challenge,
                deckID = confession.id,
                id = null,
                payload = null
            };
            // deckID carries the challenge id, which OnChallengeResult matches to remove this
            // situation.
            game.situations.AddSituation(situationId, drawWeight);

            // terminate graph execution
            graph.context.OnEvent(new FlowEndEvent());
        }

        public void OnChallengeResult(bool success)
        {
            // Remove situation
            GARROTIX.SituationID situationId = new GARROTIX.SituationID
            {
                type = GARROTIX.ISituation.Type.Challenge,
                deckID = challengeId,
                id = null,
                payload = null
            };
            // Removes both the registered situation and any Challenge entries for this id already
            // waiting in the situation buffer, so none of them is dealt after the challenge ends.
            Game.Get().situations.RemoveSituation(situationId);
            Game.Get().situations.situationBuffer.queue.RemoveAll(x => x.type == GARROTIX.ISituation.Type.Challenge && x.AsSituationID().deckID == challengeId);

            // Restore situation
            situationId = new GARROTIX.SituationID
            {
                type = GARROTIX.ISituation.Type.Story,
                deckID = graph.parentStory.deck,
                id = graph.parentStory.name,
                payload = null,
                baseWeight = graph.parentStory.weight
            };

            // The parent story comes back as a Story situation with its own base weight and
            // instantSituationWeight.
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
