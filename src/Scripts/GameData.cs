/*
 * Asset that references the text files the game loads its data from, such as name lists, decks,
 * sin tables and strings. It is created through the GARROTIX/GameData asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GARROTIX/GameData", fileName = "New GameData")]
public class GameData : ScriptableObject
{
    public TextAsset firstNames;
    public TextAsset familyNames;
    /// <summary>
    /// The story character manager reads these bytes as CSV.
    /// </summary>
    public TextAsset characters;

    public TextAsset decks;
    public TextAsset endings;
    public TextAsset extremeEvents;
    public TextAsset family;
    public TextAsset sinCategoryData;
    public TextAsset singularSins;
    public TextAsset sinStreams;
    public TextAsset sinStreamsEntries;
    public TextAsset strings;
    public TextAsset	tavernEvents;
    public TextAsset wealthRanges;
}
