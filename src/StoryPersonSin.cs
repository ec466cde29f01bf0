/*
 * A story character's sin whose save record holds its sin id and a "deck" value. FromJSON uses
 * that value as the story character's key and reloads the sin data from that character.
 */
using System;
using SOLDANO.Cards;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX {
	public class StoryPersonSin : Sin {

		public StoryPersonSin(Game game) : base(game) {}
		public StoryPersonSin(Game game, SinData data) : base(game, data) {}

		public override JSONNode ToJSON() {
			var root = new JSONClass();
			root["type"] = "sinStoryPerson";
			root["id"].AsInt = data.id;
			root["deck"] = data.deck;
			return root;
		}

		public override void FromJSON(JSONNode root) {
			var sinID = root["id"].AsInt;
			var deck = (string)root["deck"];
			StoryPerson person = game.storyCharManager.Get(deck);
			data = person.GetSinData(sinID);

			// Throws when the character has no sin with the saved id.
			if (data == null) {
				throw new Exception("Cannot find sin with id " + sinID + " in person " + deck);
			}
		}
	}
}
