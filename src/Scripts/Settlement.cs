/*
 * ScriptableObject holding the population state: the name generator, wealth ranges, the lists of
 * people and their data, and the current bad omen category. Initialize builds these from the
 * game's data assets and must run before any RandomPerson registers itself in allPeople. Only the
 * bad omen is saved, by category name.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[CreateAssetMenu(menuName = "GARROTIX/Settlement", fileName = "New Settlement")]
public class Settlement : ScriptableObject
{
    public NameManager names { get; protected set; }
    public WealthRanges wealth { get; protected set; }
    public List<PersonData> allPeopleData { get; protected set; }
    public List<RandomPerson> allPeople { get; protected set; }
    public DeadlySinCategory badOmen { get; protected set; }

    public void Initialize(Game game)
    {
		names = new NameManager(game.data.firstNames, game.data.familyNames);
	    wealth = new WealthRanges(game.data.wealthRanges);
	    allPeopleData = new List<PersonData>();
	    allPeople = new List<RandomPerson>();
    }

    public void Reset()
    {
	    badOmen = null;
    }

    public bool CreateBadOmen(Game game)
    {
	    int curSeason = game.time.GetCurrentSeason() + 1;
	    if (curSeason == -1)
		{
		    Debug.LogWarning("[Settlement] Cannot check omen with no active play.");
		    return false;
		}
		
	    // An omen is rolled only every third season, counted from one. A season index of 2 gives 3
	    // and rolls; an index of 3 gives 4 and returns false.
	    if (curSeason % 3 != 0)
		    return false;

	    var sins = game.sins;
	    // Each category has an equal chance, and the pick replaces any earlier omen.
	    int roll = Random.Range(0, sins.categories.Length);
	    badOmen = sins.categories[roll];
	    
	    return true;
    }

    public void SetBadOmen(DeadlySinCategory category)
    {
	    badOmen = category;
    }
    
    // Serialization
	public JSONNode ToJSON()
	{
		JSONClass root = new JSONClass();
		
		if (badOmen != null)
			root["badOmen"] = badOmen.name;
	
		return root;
	}
	
	public void FromJSON(JSONNode root)
	{
		// A save without badOmen leaves the current value untouched. The stored name is resolved
		// through the old-id category lookup.
		if (root["badOmen"] != null)
		{
			badOmen = Game.Get().sins.GetCategoryByOldId(root["badOmen"]);
			if (badOmen == null) 
				Debug.LogWarning("[Settlement] Bad Omen cannot be found: " + root["badOmen"]);
		}
	}

}
