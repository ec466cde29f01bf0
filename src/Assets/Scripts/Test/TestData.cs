/*
 * In Awake, parses the deck CSV from GameData into a dictionary keyed by deck name, one definition
 * per row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestData : MonoBehaviour
{
    public GameData data;

    public Dictionary<string, GameDeckDefinition> decks { get; protected set; }

    void Awake()
    {
        this.ReadDecks(new SOLDANO.CSVReader(this.data.decks.bytes));
    }

    void ReadDecks(SOLDANO.CSVReader reader)
    {
        this.decks = new Dictionary<string, GameDeckDefinition>();
        for (int i = 0; i < reader.data.Count; i++)
        {
            SOLDANO.CSVData line = reader.data[i];
            GameDeckDefinition deck = new GameDeckDefinition();
            deck.LoadCSV(line);

            // Indexer assignment means a later row with a duplicate name replaces the earlier deck
            // instead of throwing.
            this.decks[deck.name] = deck;
        }
    }
}
