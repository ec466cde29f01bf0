using System;

namespace GARROTIX
{
    /* A dependant of the priest: costs its allowance every day; without it its state worsens to Dead. */
    [Serializable]
    public class FamilyMember
    {
        public enum State { Normal, Tense, Critical, Dead }

        public string name;
        public IPerson.Gender gender;
        public int cost;
        public string joinMessageID;
        public bool active;
        public bool hasAllowance = true;
        public State lastState = State.Normal;
    }
}
