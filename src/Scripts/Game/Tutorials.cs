/*
 * Tracks which tutorial steps the player has completed, one flag per Step value. The flags are
 * saved and loaded as a JSON array in enum order, so a step's position in the enum is its slot in
 * saved data.
 */
using SimpleJSON;

namespace GARROTIX
{
    public class Tutorials
    {
        public enum Step
        {
            FirstAceCard,
            Swipe,
            TapOnCategory,
            ChangeCategoryView,
            InGameMenuTutorial,
            FirstEndOfDay,
            Wife,
            FirstNewSeason,
            Tavern,
            FirstEnterTavern,
            Chloroform,
            Employees,
            FamilyView,
            Count,
        }

        /// <summary>
        /// Count is the sentinel that sizes the array; it is not a real step.
        /// </summary>
        bool[] steps = new bool[(int)Step.Count];

        public Tutorials()
        {

        }

        public bool IsPlayed(Step step)
        {
            // While the cheat is on, every step reports as played, but the stored flags do not
            // change.
            if (Cheats.disableTutorials)
                return true;
            return steps[(int)step];
        }

        public void Complete(Step step)
        {
            steps[(int)step] = true;
        }

        public void HardReset()
        {
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i] = false;
            }
        }

        public JSONNode ToJSON()
        {
            JSONNode root = new JSONClass();

            var stepsArray = new JSONArray();
            for (int i = 0; i < steps.Length; i++)
            {
                stepsArray.Add(new JSONData(steps[i]));
            }
            root["steps"] = stepsArray;

            return root;
        }

        public void FromJSON(JSONNode root)
        {
            var stepsArray = root["steps"].AsArray;
            // Reads only as many flags as were saved; later steps keep their current value.
            for (int i = 0; i < stepsArray.Count; i++)
            {
                steps[i] = stepsArray[i].AsBool;
            }
        }
    }
}
