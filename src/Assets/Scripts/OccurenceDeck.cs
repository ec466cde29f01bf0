/*
 * A card deck that deals in rounds by counting how often each card has been drawn. Each entry
 * pairs a card with an occurrence count, and the list is kept sorted ascending by that count. Draw
 * therefore takes the least-drawn card that meets the condition and lifts it to the current
 * maximum. minOccurences and maxOccurences track the lowest and highest counts, and a card above
 * the minimum counts as drawn in the current round. Cards are saved with ToJSON and rebuilt on
 * load through Factory.CardFromJSON.
 */
using SOLDANO.Cards;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class OccurenceDeck : IDeck
{
    public OccurenceDeck()
    {
        this.entries = new List<OccurenceDeck.CardEntry>();
    }

    public void Append(IGameCard card)
    {
        // A new card starts at minOccurences, so it counts as not yet drawn this round.
        this.entries.Add(this.MakeEntry(card));
        this.entries.Sort();
    }

    public void Append(IEnumerable<IGameCard> cards)
    {
        foreach (IGameCard card in cards)
        {
            this.entries.Add(this.MakeEntry(card));
            // Sorting after each card keeps the list ordered. List.Sort is not stable, so cards
            // with equal counts may change places.
            this.entries.Sort();
        }
    }

    public void Append(IDeck otherDeck)
    {
        if (otherDeck is OccurenceDeck)
        {
            OccurenceDeck occurenceDeck = (OccurenceDeck)otherDeck;
            for (int i = 0; i < occurenceDeck.entries.Count; i++)
            {
                OccurenceDeck.CardEntry item = occurenceDeck.entries[i];
                // CardEntry is a struct, so this changes only the local copy and the other deck
                // keeps its own counts. Imported cards enter at maxOccurences and count as already
                // drawn.
                item.occurences = this.maxOccurences;
                this.entries.Add(item);
            }
            this.entries.Sort();
            return;
        }
        Debug.LogWarning("[OccurenceDeck] Unhandled deck type.");
    }
 
    public void Prepend(IGameCard card)
    {
        OccurenceDeck.CardEntry item = this.MakeEntry(card);
        item.occurences = this.minOccurences;
        // The card is inserted at the front without a sort, so it is the first candidate for the
        // next unconditioned Draw. A later Sort may move it among the other entries at the
        // minimum.
        this.entries.Insert(0, item);
    }

    public void Remove(IGameCard card)
    {
        // This removes every entry holding the card, not just the first.
        this.entries.RemoveAll((OccurenceDeck.CardEntry item) => item.card == card);
    }

    public IGameCard Draw(Func<IGameCard, bool> condition = null)
    {
        int found = -1;
        // The entries are sorted by count, so the first match is the least-drawn eligible card. A
        // null condition takes entries[0].
        for (int i = 0; i < this.entries.Count; i++)
        {
            if (condition != null && !condition(this.entries[i].card))
            {
                continue;
            }
            found = i;
            break;
        }
        if (found != -1)
        {
            OccurenceDeck.CardEntry value = this.entries[found];
            // Worked example with three cards at 0 and min = max = 0. The first draw finds its
            // card at the maximum and raises it to 1, which makes max 1. The next two draws set
            // their cards to 1, and the last of them lifts min to 1, closing the round. The
            // following draw again finds a card equal to max and starts round two at 2.
            if (value.occurences == this.maxOccurences)
            {
                value.occurences++;
            }
            else
            {
                value.occurences = this.maxOccurences;
            }
            // The entry is a struct copy, so it must be written back before the sort.
            this.entries[found] = value;
            this.entries.Sort();
            if (this.entries[0].occurences > this.minOccurences)
            {
                this.minOccurences = this.entries[0].occurences;
            }
            if (this.entries[this.entries.Count - 1].occurences > this.maxOccurences)
            {
                this.maxOccurences = this.entries[this.entries.Count - 1].occurences;
            }
            return value.card;
        }
        // Null when the deck is empty or no entry satisfies the condition.
        return null;
    }

    public void Shuffle()
    {
        // This is a Fisher-Yates shuffle: each step swaps a random entry from the unshuffled front
        // part into position n. The shuffled order holds only until the next sorting call regroups
        // entries by count.
        System.Random random = new System.Random();
        int n = this.entries.Count;
        while (n > 1)
        {
            int index = random.Next(0, n) % n;
            n--;
            OccurenceDeck.CardEntry value = this.entries[index];
            this.entries[index] = this.entries[n];
            this.entries[n] = value;
        }
    }

    public IGameCard Find(Func<IGameCard, bool> compareCard)
    {
        // Find returns a default entry when nothing matches, and that entry's card is null, so the
        // result is null.
        return this.entries.Find((OccurenceDeck.CardEntry x) => compareCard(x.card)).card;
    }

    public bool IsCardDrawn(IGameCard card)
    {
        OccurenceDeck.CardEntry cardEntry = this.entries.Find((OccurenceDeck.CardEntry x) => x.card == card);
        // A default entry with a null card means no entry matched.
        if (cardEntry.card == null)
        {
            Debug.LogWarning("[OccurenceDeck] The card does not exist in the deck.");
            return false;
        }
        // For example, with min 1, a card at 2 was drawn this round and a card at 1 was not.
        return cardEntry.occurences > this.minOccurences;
    }

    public void OverrideOccurence(IGameCard card, int occCount)
    {
        for (int i = 0; i < this.entries.Count; i++)
        {
            OccurenceDeck.CardEntry value = this.entries[i];
            if (value.card == card)
            {
                value.occurences = occCount;
                this.entries[i] = value;
                // The bounds only widen here. Raising the lowest card leaves min unchanged until a
                // later Draw recomputes it.
                if (value.occurences < this.minOccurences)
                {
                    this.minOccurences = value.occurences;
                }
                if (value.occurences > this.maxOccurences)
                {
                    this.maxOccurences = value.occurences;
                }
                this.entries.Sort();
                return;
            }
        }
        Debug.LogWarning(string.Concat(new object[]
        {
            "[OccurenceDeck] Cannot find card ",
            card,
            " in deck."
        }));
    }

    public void OverrideOccurences(int occurences)
    {
        for (int i = 0; i < this.entries.Count; i++)
        {
            OccurenceDeck.CardEntry value = this.entries[i];
            value.occurences = occurences;
            this.entries[i] = value;
        }
        this.entries.ForEach(delegate (OccurenceDeck.CardEntry x)
        {
            x.occurences = occurences;
        });
        // All entries now share one count, so min and max both equal it and no card counts as
        // drawn.
        this.maxOccurences = occurences;
        this.minOccurences = occurences;
    }

    private OccurenceDeck.CardEntry MakeEntry(IGameCard card)
    {
        return new OccurenceDeck.CardEntry
        {
            card = card,
            occurences = this.minOccurences
        };
    }

    public List<IGameCard> CreateCardArray()
    {
        List<IGameCard> list = new List<IGameCard>();
        for (int i = 0; i < this.entries.Count; i++)
        {
            list.Add(this.entries[i].card);
        }
        return list;
    }

    public void ComputeStats(ref int total, ref int drawn)
    {
        drawn = 0;
        total = 0;
        for (int i = 0; i < this.entries.Count; i++)
        {
            // An entry counts as drawn when it sits at maxOccurences.
            if (this.entries[i].occurences == this.maxOccurences)
            {
                drawn++;
            }
            total++;
        }
    }

    public int Count()
    {
        return this.entries.Count<OccurenceDeck.CardEntry>();
    }

    public void Dump()
    {
        Debug.Log("Dumping OccurenceDeck");
        Debug.Log("\tMinOccurences: " + this.minOccurences);
        Debug.Log("\tMaxOccurences: " + this.maxOccurences);
        for (int i = 0; i < this.entries.Count; i++)
        {
            Debug.Log(string.Concat(new object[]
            {
                "\tCard: ",
                this.entries[i].card.ToString(),
                " - occurences: ",
                this.entries[i].occurences
            }));
        }
    }

    public virtual JSONNode ToJSON()
    {
        JSONClass root = new JSONClass();
        root["type"] = "OccurenceDeck";
        root["minOccurences"] = new JSONData(this.minOccurences);
        root["maxOccurences"] = new JSONData(this.maxOccurences);
        JSONArray array = new JSONArray();
        for (int i = 0; i < this.entries.Count; i++)
        {
            array.Add(this.entries[i].ToJSON());
        }
        root["entries"] = array;
        return root;
    }

    public virtual void FromJSON(JSONNode root)
    {
        // Loaded entries are appended to the current list without clearing it or sorting it again.
        // The saved order is kept, and it is already sorted because ToJSON writes the list in
        // order.
        this.minOccurences = root["minOccurences"].AsInt;
        this.maxOccurences = root["maxOccurences"].AsInt;
        JSONArray array = root["entries"].AsArray;
        for (int i = 0; i < array.Count; i++)
        {
            OccurenceDeck.CardEntry item = default(OccurenceDeck.CardEntry);
            item.FromJSON(array[i]);
            // Cards the factory cannot rebuild are dropped with a warning, so the loaded deck may
            // be smaller than the saved one.
            if (item.card != null)
            {
                this.entries.Add(item);
            }
            else
            {
                Debug.LogWarning("[OccurenceDeck] Card lost. Could not be loaded: " + array[i].ToString());
            }
        }
    }

    protected List<OccurenceDeck.CardEntry> entries;

    public int minOccurences { get; protected set; }

    public int maxOccurences { get; protected set; }

    protected struct CardEntry : IComparable<OccurenceDeck.CardEntry>
    {
        public int CompareTo(OccurenceDeck.CardEntry other)
        {
            // Entries compare by count alone, which is the order that every Sort produces.
            return this.occurences.CompareTo(other.occurences);
        }

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            root["card"] = this.card.ToJSON();
            root["occurences"] = new JSONData(this.occurences);
            return root;
        }

        public void FromJSON(JSONNode root)
        {
            this.card = Factory.CardFromJSON(root["card"]);
            this.occurences = root["occurences"].AsInt;
        }

        public IGameCard card;

        public int occurences;
    }
}
