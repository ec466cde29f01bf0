/*
 * Serializable pairing of a name with a StoryPerson, editable in lists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    [System.Serializable]
    public class CharacterEntry
    {
        public string name;
        public StoryPerson person;
    }

}
