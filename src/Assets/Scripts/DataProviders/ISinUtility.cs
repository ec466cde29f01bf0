/*
 * Resolves a colon-separated id into a sin from the given deck: "sin:<number>" looks up one sin
 * and "group:<name>" a sin group. Any other prefix, a wrong part count or a non-numeric number
 * yields null.
 */
using DecksTypes;
using UnityEngine;

namespace GARROTIX
{ 
    public static class ISinUtility
    {
        public static ISin Find(string id, string deck, Game game)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // RemoveEmptyEntries drops empty pieces, so "sin::5" still splits into two parts.
            var parts = id.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);

            ISin sin = null;
            if (parts[0] == "sin")
            {
                if (parts.Length != 2) return null;

                int intVal = -1;
                if (!int.TryParse(parts[1], out intVal)) return null;

                sin = game.decks.sins.FindSin(intVal, deck);
            }
            else if (parts[0] == "group")
            {
                if (parts.Length != 2) return null;

                sin = game.decks.sins.FindSinGroup(parts[1], deck);
            }
            else
            {
                Debug.LogWarning("[ISinUtility] Unhandled type: " + parts[0]);
            }

            return sin;
        }
    }
}
