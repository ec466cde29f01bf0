/*
 * Passes a person when any copied sub-constraint passes, stopping at the first one that matches.
 */
using System.Collections.Generic;

namespace GARROTIX
{
    public class ORSinConstraint : ISinConstraint
    {
        List<ISinConstraint> subConstraints = new List<ISinConstraint>();

        public ORSinConstraint(List<ISinConstraint> subConstraints)
        {
            this.subConstraints.AddRange(subConstraints);
        }

        public override bool Check(IPerson person)
        {
            // With no sub-constraints the check accepts everyone, so an empty OR places no
            // restriction at all.
            if (subConstraints.Count == 0)
                return true;

            for (int i = 0; i < subConstraints.Count; i++)
            {
                if (subConstraints[i].Check(person))
                    return true;
            }

            return false;
        }
    }
}
