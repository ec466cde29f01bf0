/*
 * Holds pools of names read from two CSV text assets. First names are split by their "Sex" column
 * into male and female lists, and family names come from a "Name" column. Callers draw a first
 * name for a gender and a family name separately, each picked uniformly at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SOLDANO;

public class NameManager
{
    private List<string> maleNames;
    private List<string> femaleNames;
    private List<string> familyNames;

    public NameManager(TextAsset firstNamesAsset, TextAsset familyNamesAsset)
    {
        // If either asset is missing, no list is created and all three stay null.
        if (firstNamesAsset == null || familyNamesAsset == null)
        {
            Debug.LogWarning("[NameManager] Cannot load names.");
            return;
        }

        LoadFirstNames(new CSVReader(firstNamesAsset.bytes));
        LoadFamilyNames(new CSVReader(familyNamesAsset.bytes));
    }

    private void LoadFirstNames(CSVReader reader)
    {
        maleNames = new List<string>();
        femaleNames = new List<string>();

        for (int i = 0; i < reader.data.Count; i++)
        {
            var data = reader.data[i];

            // IPerson.GenderFromString maps unknown text to Male with a warning, so such a row
            // joins the male list. Only a "Neutral" row reaches the else branch and is skipped.
            IPerson.Gender gender = IPerson.GenderFromString(data["Sex"]);
            if (gender == IPerson.Gender.Male)
            {
                maleNames.Add(data["Name"]);
            }
            else if (gender == IPerson.Gender.Female)
            {
                femaleNames.Add(data["Name"]);
            }
            else
            {
                Debug.LogWarning("[NameManager] Unknown gender in names file: " + data["Sex"]);
            }
        }
    }

    private void LoadFamilyNames(CSVReader reader)
    {
        familyNames = new List<string>();

        for (int i = 0; i < reader.data.Count; i++)
        {
            var data = reader.data[i];
            familyNames.Add(data["Name"]);
        }
    }

    public string GetFirstName(IPerson.Gender gender)
    {
        if (gender == IPerson.Gender.Neutral)
        {
            // Random.Range with ints excludes the upper bound, so the result is 0 or 1 and Male
            // and Female are equally likely.
            int i = UnityEngine.Random.Range(0, 2);
            gender = (i == 0 ? IPerson.Gender.Male : IPerson.Gender.Female);
        }

        if (gender == IPerson.Gender.Male)
        {
            // The same exclusive bound keeps the index between 0 and Count - 1.
            int i = UnityEngine.Random.Range(0, maleNames.Count);
            return maleNames[i];
        }
        else if (gender == IPerson.Gender.Female)
        {
            int i = UnityEngine.Random.Range(0, femaleNames.Count);
            return femaleNames[i];
        }
        else
        {
            Debug.LogWarning("[NameManager] This shouldn't happen.");
            return "ERROR";
        }
    }

    public string GetFamilyName()
    {
        int i = UnityEngine.Random.Range(0, familyNames.Count);
        return familyNames[i];
    }
}
