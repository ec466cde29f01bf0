/*
 * Rebuilds saved game cards from JSON. It reads the node's "type" string, creates or finds the
 * matching card, and lets that card restore itself through its own FromJSON. SetGame must be
 * called before CardFromJSON, because every branch hands the stored static game to the card.
 */
using GARROTIX;
using SOLDANO.Cards;
using SimpleJSON;
using UnityEngine;

public static class Factory
{
	private static Game game;
	
	public static void SetGame(Game game)
	{
		Factory.game = game;
	}

	public static IGameCard CardFromJSON(JSONNode root)
	{
		string type = root["type"];
		// A missing "type" key logs a warning and returns null instead of throwing.
		if (type == null)
		{
			Debug.LogWarning("[Factory] Null type for IGameCard.");
			return null;
		}

		switch (type)
		{
			case "sin":
			{
				Sin s = new Sin(game);
				s.FromJSON(root);
				return s;
			}
			case "sinGroup":
			{
				SinGroup sg = new SinGroup(game);
				sg.FromJSON(root);
				return sg;
			}
			case "sinStream":
			{
				SinStream ss = new SinStream(game);
				ss.FromJSON(root);
				return ss;
			}
			case "sinStoryPerson":
			{
				StoryPersonSin ss = new StoryPersonSin(game);
				ss.FromJSON(root);
				return ss;
			}
			case "person":
			{
				// RandomPerson is created with CreateInstance rather than new. Initialize runs
				// before FromJSON and adds the person to the settlement's allPeople list.
				RandomPerson p = ScriptableObject.CreateInstance<RandomPerson>();
				p.Initialize(game);
				p.FromJSON(root);
				return p;
			}
			case "specialPerson":
			{
				return ScriptedPerson.ParseJSON(root, game);
			}
			case "story":
			{
				StoryCard sc = new StoryCard();
				sc.Initialize(game, null);
				sc.FromJSON(root);
				return sc;
			}
			case "storyCharacter":
			{
				// Story characters are not created here. The existing instance is looked up by id
				// in the character manager and updated in place.
				string id = root["id"];
				StoryPerson sp = game.storyCharManager.Get(id);
				sp.FromJSON(root);
				return sp;
			}
		}
		
		Debug.LogWarning("[Factory] Unhandled type of IGameCard: " + type);
		return null;
	}
}
