/*
 * Runs a timed challenge on one sin category: its value must stay below or above a threshold for a
 * number of days or seasons. Setup, or FromJSON when loading a save, subscribes to the game's
 * situation-done event and to the category's value changes, and day steps arrive through
 * OnTimeEvent. Whichever comes first, success when the duration is reached or failure when the
 * threshold is crossed, goes through OnChallengeResult. That method unsubscribes, drops the
 * challenge from the game's list, resumes the bound story node and then notifies onResult
 * listeners such as the views.
 */
using System.Collections.Generic;
using ContentNodes;
using SOLDANO;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX {
	public class CategoryCapChallenge {
		public delegate void OnResult(bool result);

		public enum StepUnit {
			None = 0,
			Day = 1,
			Season = 2,
		}

		public enum Requirement {
			None = 0,
			KeepBelow = 1,
			KeepAbove = 2,
		}

		public DeadlySinCategory category;
		public StepUnit stepUnit;
		public int duration;
		public Requirement requirement;
		public int threshold;

		// Season based duration
		private int season_initialSeason;
		/// <summary>
		/// Together with season_initialSeason, this marks the point in the season where the
		/// challenge started, so season steps are counted from that same point.
		/// </summary>
		private float season_initialPercentCompleted;

		// Serialized
		private CategoryCapChallengeNode node;
		/// <summary>
		/// Markers drawn on the category bar, destroyed and cleared by Unbind.
		/// </summary>
		private List<CategoryCapView> views;

		private Game game;
		public OnResult onResult;

		public CategoryCapChallenge(Game game) {
			this.game = game;
		}

		public void Setup(
				DeadlySin category,
				StepUnit stepUnit,
				int duration,
				Requirement requirement,
				int threshold,
				CategoryCapChallengeNode node) {
			this.category = game.sins.GetCategoryByType(category);
			this.stepUnit = stepUnit;
			this.duration = duration;
			this.requirement = requirement;
			this.threshold = threshold;
			this.node = node;

			// Store season data for duration tracking
			season_initialSeason = game.time.season;
			season_initialPercentCompleted = game.ComputeSeasonCompletedPercent();

			// Register events
			game.onSituationDone += OnSituationProcessed;
			this.category.onValueChanged += OnCategoryChanged;

			// Visuals
			views = CategoryCapView.Spawn(this, doAnim: true);
		}

		public void OnTimeEvent(GameTime.Event timeEvent) {
			// Only day-based challenges count here; duration holds the days still remaining, which
			// is also what ToJSON saves.
			if (timeEvent == GameTime.Event.OnDayEnded && stepUnit == StepUnit.Day) {
				// Reduce the remaining duration by one day
				duration--;

				// The challenge has been successfully completed
				if (duration == 0) {
					OnChallengeResult(true);
					return;
				}
			}
		}

		public void OnSituationProcessed(ISituation situation) {
			// Not season based
			if (stepUnit != StepUnit.Season) {
				return;
			}

			// Compute the season step
			int seasonStep = game.time.season - season_initialSeason - 1;
			float seasonPercent = game.ComputeSeasonCompletedPercent();
			if (seasonPercent >= season_initialPercentCompleted) {
				seasonStep += 1;
			}

			// The duration has been reached
			if (seasonStep >= duration) {
				// Success
				OnChallengeResult(true);
			}
		}

		public void OnCategoryChanged(DeadlySinCategory caller) {
			// Only the category subscribed to in Setup or FromJSON is expected; any other caller
			// is ignored.
			if (caller != category) {
				Debug.LogWarning("[CategoryCapChallenge] This is very bad...");
				return;
			}

			// Check the challenge requirements
			if (requirement == Requirement.KeepAbove) {
				if (category.value < threshold) {
					OnChallengeResult(false);
				}
			} else if (requirement == Requirement.KeepBelow) {
				if (category.value > threshold) {
					OnChallengeResult(false);
				}
			}
		}

		private void OnChallengeResult(bool success) {
			// Unregister all events
			if (category != null) {
				category.onValueChanged -= OnCategoryChanged;
				game.onSituationDone -= OnSituationProcessed;
			}

			// The challenge leaves the game's active list here; after that the story node and then
			// the onResult listeners are notified, in that order.
			game.challenges.categoryCaps.Remove(this);

			// If bound to a node
			if (node != null) {
				// Bind the entire story
				node.graph.parentStory.Bind(game);
				// Move the output flow
				node.OnChallengeResult(success);
			} else {
				Debug.LogWarning("[CategoryCapChallenge] No bound node!");
			}

			// Callbacks
			if (onResult != null) {
				// Views subscribed in Initialize receive this and play their success or failure
				// animation.
				onResult(success);
			}
		}

		/// <summary>
		/// Removes markers and subscriptions without reporting any result, unlike
		/// OnChallengeResult.
		/// </summary>
		public void Unbind() {
			if (views != null) {
				// Destroy the previous views
				for (int i = 0; i < views.Count; i++) {
					Object.Destroy(views[i].gameObject);
				}
				views = null;
			}

			if (category != null) {
				// Unregister all events
				category.onValueChanged -= OnCategoryChanged;
				game.onSituationDone -= OnSituationProcessed;
			}
		}

		/// <summary>
		/// Saves only the node reference and the progress; category, step unit, requirement and
		/// threshold are read back from the node in FromJSON.
		/// </summary>
		public JSONNode ToJSON() {
			var root = new JSONClass();
			if (node != null) {
				root["nodeRef"] = node.GetRef().ToJSON();
			}
			root["duration"].AsInt = duration;
			root["initialSeason"].AsInt = season_initialSeason;
			root["initialSeasonPercent"].AsFloat = season_initialPercentCompleted;
			return root;
		}

		public void FromJSON(JSONNode root) {
			// Find the serialized node and grab its data
			if (root["nodeRef"] != null) {
				var nodeRef = new StoryNodeRef();
				nodeRef.FromJSON(root["nodeRef"]);

				var storyNode = nodeRef.Resolve(game);
				if (storyNode != null) {
					node = storyNode as CategoryCapChallengeNode;
				} else {
					// A saved challenge whose node no longer resolves cannot be restored, so
					// loading stops here with an exception.
					throw new System.Exception("Cannot find CategoryCapChallengeNode.");
				}
				category = game.sins.GetCategoryByType(node.category);
				stepUnit = node.stepUnit;
				requirement = node.requirement;
				threshold = node.threshold;
			}
			duration = root["duration"].AsInt;
			season_initialSeason = root["initialSeason"].AsInt;
			season_initialPercentCompleted = root["initialSeasonPercent"].AsFloat;

			// Register events
			game.onSituationDone += OnSituationProcessed;
			// Subscribes the same handlers as Setup; the views then spawn without the show
			// animation.
			category.onValueChanged += OnCategoryChanged;

			// Visuals
			views = CategoryCapView.Spawn(this, doAnim: false);
		}
	}
}
