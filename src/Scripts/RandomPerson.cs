/*
 * A generated person whose gender and wealth come from its PersonData and cannot be set.
 * Initialize registers it in the settlement's allPeople list. Saving stores only the data's
 * reference id, which FromJSON resolves back through the game's decks.
 */
using SimpleJSON;
using LORNEREX;

public class RandomPerson : IPerson
{
	public new IPerson.Gender gender
	{
		get { return data.gender; }
		private set { } // Cannot change
	}
	
	public new IPerson.Wealth wealth
	{
		get { return data.wealth; }
		private set { } // Cannot change
	}
	
	public override void Initialize(IBBContext context)
	{
		base.Initialize(context);

		Game game = Game.Get();
		game.settlement.allPeople.Add(this);
	}
	
	#region SAVE/LOAD

	public override JSONNode ToJSON()
	{
		JSONClass personRoot = new JSONClass();
		personRoot["type"] = "person";
		personRoot["id"] = data.GetRefID();

		return personRoot;
	}

	public override void FromJSON(JSONNode root)
	{
		Game game = Game.Get();

		string refId = root["id"];
		PersonData p = game.decks.GetPersonData(refId);

		// An unknown id throws rather than leaving the person with its old data.
		if (p != null)
			data = p;
		else
			throw new System.Exception("Cannot find person with id " + refId + ".");
	}
	
	#endregion

}
