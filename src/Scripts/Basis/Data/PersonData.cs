/*
 * A serializable identity record for a character, read by the getters in IPerson. It is saved to
 * and from JSON with gender and wealth stored as integers.
 */
using SimpleJSON;
using System;

[Serializable]
public class PersonData
{
    private int id;

    public string deck;
    public string firstName;
    public string familyName;
    public IPerson.Gender gender;
    public IPerson.Wealth wealth;
    public string profession;

    public PersonData(int id)
    {
        this.id = id;
    }

    public int GetID()
    {
        return id;
    }

    public string GetRefID()
    {
        // Builds a reference key of the form "deck:id": deck "Town" with id 7 gives "Town:7".
        return deck + ":" + id;
    }

    public JSONNode ToJSON()
    {
        JSONClass root = new JSONClass();
        root["id"].AsInt = id;

        // An empty or null deck is left out of the saved JSON.
        if (!String.IsNullOrEmpty(deck))
            root["deck"] = deck;

        root["familyName"] = familyName;
        root["firstName"] = firstName;

        root["gender"].AsInt = (int)gender;
        root["wealth"].AsInt = (int)wealth;
        root["profession"] = profession;

        return root;
    }

    public void FromJSON(JSONNode root)
    {
        id = root["id"].AsInt;

        deck = root["deck"];
        familyName = root["familyName"];
        firstName = root["firstName"];

        gender = (IPerson.Gender)root["gender"].AsInt;
        wealth = (IPerson.Wealth)root["wealth"].AsInt;
        profession = root["profession"];
    }
}
