using System;
using LORNEREX;
using LORNEREX.Nodes;
using GARROTIX;
using SOLDANO;
using XNode;

namespace ContentNodes {
	/// <summary>
	/// Node representing a sin category on minigame challenge.
	/// </summary>
	[Serializable]
	public class CategoryCapChallengeNode : IChallengeNode {
		[Input] public Link enter;

		// Serialized
		public DeadlySin category;
		public CategoryCapChallenge.StepUnit stepUnit;
		public int duration;
		public CategoryCapChallenge.Requirement requirement;
		public int threshold;

		[Output] public Link failed;
		[Output] public Link success;

		/// <summary>
		/// Starts the challenge and parks the flow here. graph.current keeps this node as the
		/// resume point.
		/// </summary>
		public override void Trigger(bool prewarm) {
			// Mark the current node
			graph.current = this;

			// Start the count-down
			var game = Game.Get();
			var cap = new CategoryCapChallenge(game);
			cap.Setup(category, stepUnit, duration, requirement, threshold, this);
			game.challenges.categoryCaps.Add(cap);

			// Don't move the flow (until the result is processed)
			graph.context.OnEvent(new FlowEndEvent());
		}

		/// <summary>
		/// Reschedules the parent story as an instant situation, then continues along the output
		/// port matching the result.
		/// </summary>
		public void OnChallengeResult(bool success) {
			// Setup a new story situation
			var game = Game.Get();
			var id = new SituationID();
			id.type = ISituation.Type.Story;
			id.deckID = graph.parentStory.deck;
			id.id = graph.parentStory.name;
			id.payload = null;
			id.baseWeight = graph.parentStory.weight;

			// Add the situation to the schedule
			game.situations.AddSituation(id, SituationDealer.instantSituationWeight);

			// Flow - Any output
			if (success) {
				Propagate(GetOutputPort("success"), prewarm: true);
			} else {
				Propagate(GetOutputPort("failed"), prewarm: true);
			}
		}
	}
}
