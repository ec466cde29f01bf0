/*
 * Parses a three-token text such as "Wealth > 2" into a wealth level and a direction, then checks
 * that a person's wealth is strictly above or below it. A wrong token count, first word or
 * operator falls back to Any, which passes everyone.
 */
using UnityEngine;

namespace GARROTIX
{
    public class WealthSinConstraint : ISinConstraint
    {
        public IPerson.Wealth limit;
        public bool bigger;

        public WealthSinConstraint(string wConstraint)
        {
            var parts = wConstraint.Split(new char[] { ' ' },System.StringSplitOptions.RemoveEmptyEntries);
            if(parts.Length != 3 || parts[0] != "Wealth")
            {
                Debug.LogWarning("[WealthSinConstraint] Invalid wealth constraint: " + wConstraint);
                this.limit = IPerson.Wealth.Any;
                return;
            }

            // The third token is cast straight to the enum by its integer value.
            this.limit = (IPerson.Wealth)int.Parse(parts[2]);
            if (parts[1] == ">")
                this.bigger = true;
            else if (parts[1] == "<")
                this.bigger = false;
            else
            {
                Debug.LogWarning("[WealthSinConstraint] Invalid wealth operator: " + parts[1]);
                this.limit = IPerson.Wealth.Any;
            }
        }

        public override bool Check(IPerson person)
        {
            if (limit == IPerson.Wealth.Any)
                return true;

            // Comparisons are strict: with "Wealth > 2", a person at exactly level 2 fails.
            if (bigger)
                return person.GetWealth() > limit;

            return person.GetWealth() < limit;
        }
    }
}
