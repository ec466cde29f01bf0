/*
 * A per-profession asset holding male and female portrait lists. GetPool loads one from Resources
 * by profession name, and Get returns a random sprite from the list that matches the person's
 * gender. A neutral gender, an empty list or a missing pool gives null, and the gender and
 * missing-pool cases also log a warning.
 */
using UnityEngine;

namespace GARROTIX
{
    [CreateAssetMenu(menuName = "GARROTIX/Portrait Pool", fileName = "New Portrait Pool")]
    public class PortraitPool : ScriptableObject
    {
        public Sprite[] maleIcons;
        public Sprite[] femaleIcons;

        /// <summary>
        /// Each call draws again, so repeated calls for the same person can return different
        /// sprites; a caller that needs a stable portrait must keep the result.
        /// </summary>
        public Sprite Get(IPerson person)
        {
            if (person.data.gender == IPerson.Gender.Male)
            {
                if (maleIcons.Length == 0)
                    return null;

                int rnd = UnityEngine.Random.Range(0, maleIcons.Length);
                return maleIcons[rnd];
            }
            else if (person.data.gender == IPerson.Gender.Female)
            {
                if (femaleIcons.Length == 0)
                    return null;

                int rnd = UnityEngine.Random.Range(0, femaleIcons.Length);
                return femaleIcons[rnd];
            }
            else
            {
                Debug.LogWarning("[PortraitPool] Did not expect neutral gender... how? Why?");
                return null;
            }
        }

        /// <summary>
        /// The profession string is used directly as the asset name under Portraits/Pools.
        /// </summary>
        public static PortraitPool GetPool(string profession)
        {
            var pool = Resources.Load<PortraitPool>("Portraits/Pools/" + profession);

            if (pool == null)
            {
                Debug.LogWarning("[PortraitPool] Profession " + profession + " doesn't have a pool.");
                return null;
            }

            return pool;
        }
    }
}
