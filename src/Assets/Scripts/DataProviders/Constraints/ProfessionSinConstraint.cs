/*
 * Matches a person's profession against one stored name; a leading "!" in the constructor argument
 * turns the test into "anything but this profession".
 */
namespace GARROTIX
{
    public class ProfessionSinConstraint : ISinConstraint
    {       
        private string profession;
        private bool not;

        public ProfessionSinConstraint(string profession)
        {
            // Example: "!baker" stores "baker" with not set, so Check rejects only bakers.
            if(profession.StartsWith("!"))
            {
                this.profession = profession.Substring(1);
                not = true;
            }
            else
            {
                this.profession = profession;
                not = false;
            }
        }

        public override bool Check(IPerson person)
        {
            if (not)
                return person.GetProfession() != profession;

            return person.GetProfession() == profession;
        }
    }
}
