using System.Collections;
using System.Collections.Generic;
using SOLDANO;
using SimpleJSON;
using UnityEngine;

namespace GARROTIX
{
	/// <summary>
	/// Loads and manages all story characters marked for availability in the game.
	/// </summary>
	public class StoryCharacterManager
	{
		private Game game;
		public List<StoryPerson> characters { get; protected set; }

		public StoryCharacterManager(Game game)
		{
			this.game = game;
			characters = new List<StoryPerson>();
		}
		
		// 1. Load all StoryCharacter from Assets/Resources/Characters/ and list their IDs.
		// 2. Load data from Characters.csv file.
		// 3. Match data in CSV with all actual story characters loaded from disk.
		// 4. Append all unlisted intrinsic characters straight off the bat.
		public IEnumerator Initialize()
		{
			// Load all Story Characters from ScriptableObjects stored on disk
			StoryPerson[] peopleData = Resources.LoadAll<StoryPerson>("Characters/");
			// A mutable copy, so characters listed in the CSV can be removed, leaving the unlisted
			// ones for the next pass.
			List<StoryPerson> people = new List<StoryPerson>(peopleData);

			// Set up available story characters (managed through CSV)
			CSVReader charReader = new CSVReader(game.data.characters.bytes);
			for (int c = 0; c < charReader.data.Count; c++)
			{
				CSVData row = charReader.data[c];

				string id = row["ID"];
				string name = row["Display Name"];
				string description = row["Description"];

				// The CSV ID is matched against the asset name. Rows without an asset are skipped
				// with a warning.
				StoryPerson person = people.Find(x => x.name == id);
				if (person == null)
				{
					Debug.LogWarning("[StoryCharacterManager] Cannot find person with id: " + id);
					continue;
				}
				
				person.achievementEnabled = true;
				person.achievementName = name;
				person.achievementDescription = description;

				characters.Add(person);
				people.Remove(person);
			}

			// Initialize remaining characters
			for (int i = 0; i < people.Count; i++)
			{
				// Unlisted RandomStoryPerson assets are initialized but never added to characters.
				// Get and ToJSON therefore never see them. Other unlisted assets are tracked.
				if (people[i] is RandomStoryPerson)
					people[i].Initialize(game);
				else
					characters.Add(people[i]);
			}
			
			// Set up characters
			for (int i = 0; i < characters.Count; i++)
			{
				characters[i].Initialize(game);
				// Yields once per character to spread initialization over frames, so this must run
				// as a coroutine.
				yield return null;
			}
		}

		public StoryPerson Get(string id)
		{
			for (int i = 0; i < characters.Count; i++)
			{
				// Linear search by asset name. Returns null when absent.
				if (characters[i].name == id)
					return characters[i];
			}

			return null;
		}

		public List<StoryPerson> GetForDeck(string deck)
		{
			List<StoryPerson> peeps = new List<StoryPerson>();
			characters.ForEach(x =>
			{
				if (x.data.deck == deck) peeps.Add(x);
			});
			return peeps;
		}

		public void OnDeckUnlocked(string deck)
		{
			characters.ForEach(x => x.OnDeckUnlocked(deck));
		}

		#region SAVE/LOAD

		public JSONNode ToJSON()
		{
			JSONClass root = new JSONClass();

			JSONArray a = new JSONArray();
			for (int i = 0; i < characters.Count; i++)
			{
				a.Add(characters[i].ToJSON());
			}

			root["characters"] = a;

			return root;
		}

		public void FromJSON(JSONNode root)
		{
			JSONArray a = root["characters"].AsArray;
			for (int i = 0; i < a.Count; i++)
			{
				// Saved entries whose id matches no current character are ignored.
				StoryPerson person = Get(a[i]["id"]);
				if (person != null)
					person.FromJSON(a[i]);
			}
		}
			
		#endregion
	}
}
