/*
 * Voice clip lookup for people. SoundPool mirrors PortraitPool: it is a profession-named asset
 * with male and female lists, here of PersonSoundData sets, and Get picks a random set for the
 * person's gender and asks it for the clip of a sin type and extreme. PersonSoundData holds one
 * clip per sin and one for its opposite virtue, plus a special clip, and GetSound chooses within
 * each pair by extreme.
 */
using UnityEngine;

namespace GARROTIX
{
    [CreateAssetMenu(menuName = "GARROTIX/Sound Pool", fileName = "New Sound Pool")]
    public class SoundPool : ScriptableObject
    {
        public PersonSoundData[] maleSets;
        public PersonSoundData[] femaleSets;

        /// <summary>
        /// A new set is drawn on every call, so two clips for the same person may come from
        /// different voice sets; a neutral gender or an empty list returns null.
        /// </summary>
        public AudioClip Get(IPerson person, DeadlySin category, CategoryExtreme extreme, bool fallbackSpecial = false)
        {
            if (person.data.gender == IPerson.Gender.Male)
            {
                if (maleSets.Length == 0)
                    return null;

                int rnd = UnityEngine.Random.Range(0, maleSets.Length);
                return maleSets[rnd].GetSound(category, extreme, fallbackSpecial);
            }
            else if (person.data.gender == IPerson.Gender.Female)
            {
                if (femaleSets.Length == 0)
                    return null;

                int rnd = UnityEngine.Random.Range(0, femaleSets.Length);
                return femaleSets[rnd].GetSound(category, extreme, fallbackSpecial);
            }
            else
            {
                Debug.LogWarning("[SoundPool] Did not expect neutral gender... how? Why?");
                return null;
            }
        }

        /// <summary>
        /// Loaded from Sounds/Pools/ followed by the profession; a missing asset logs a warning and
        /// returns null.
        /// </summary>
        public static SoundPool GetPool(string profession)
        {
            var pool = Resources.Load<SoundPool>("Sounds/Pools/" + profession);

            if (pool == null)
            {
                Debug.LogWarning("[SoundPool] Profession " + profession + " doesn't have a pool.");
                return null;
            }

            return pool;
        }
    }

    [CreateAssetMenu(menuName = "GARROTIX/SoundData", fileName = "New SoundData")]
    public class PersonSoundData : ScriptableObject
    {
        /// <summary>
        /// Clips come in pairs: the sin clip first, then the virtue clip that GetSound returns for
        /// the Low extreme.
        /// </summary>
        public AudioClip boast;
        public AudioClip humility;

        [Space(10)]
        public AudioClip avarice;
        public AudioClip modesty;

        [Space(10)]
        public AudioClip lust;
        public AudioClip chastity;

        [Space(10)]
        public AudioClip anger;
        public AudioClip patience;

        [Space(10)]
        public AudioClip nonchalance;
        public AudioClip diligence;

        [Space(10)]
        public AudioClip consumption;
        public AudioClip abstinence;

        [Space(10)]
        public AudioClip envy;
        public AudioClip kindness;

        [Space(10)]
        public AudioClip special;

        /// <summary>
        /// Low selects the virtue and any other extreme selects the sin; for example, Anger with
        /// Low gives patience, while Anger with any other extreme gives anger. A sin type not
        /// listed leaves the result null.
        /// </summary>
        public AudioClip GetSound(DeadlySin category, CategoryExtreme dir, bool fallbackSpecial = false)
        {
            AudioClip result = null;

            switch (category)
            {
                case DeadlySin.Boast: result = (dir == CategoryExtreme.Low) ? humility : boast; break;
                case DeadlySin.Avarice: result = (dir == CategoryExtreme.Low) ? modesty : avarice; break;
                case DeadlySin.Lust: result = (dir == CategoryExtreme.Low) ? chastity : lust; break;
                case DeadlySin.Anger: result = (dir == CategoryExtreme.Low) ? patience : anger; break;
                case DeadlySin.Nonchalance: result = (dir == CategoryExtreme.Low) ? diligence : nonchalance; break;
                case DeadlySin.Consumption: result = (dir == CategoryExtreme.Low) ? abstinence : consumption; break;
                case DeadlySin.Envy: result = (dir == CategoryExtreme.Low) ? kindness : envy; break;
            }

            // The special clip replaces only a null result, and only when fallbackSpecial is set;
            // otherwise null is returned.
            if (result == null)
            {
                if (fallbackSpecial)
                    return special;
            }

            return result;
        }

        /// <summary>
        /// The integer ranges exclude their upper bound, so the sin is an enum value from 0 to 6
        /// and the extreme is 0 or 1. No special fallback is requested here, so an empty slot
        /// yields null.
        /// </summary>
        public AudioClip GetRandom()
        {
            DeadlySin sin = (DeadlySin)(UnityEngine.Random.Range(0, 7));
            CategoryExtreme extreme = (CategoryExtreme)(UnityEngine.Random.Range(0, 2));
            return GetSound(sin, extreme);
        }
    }
}
