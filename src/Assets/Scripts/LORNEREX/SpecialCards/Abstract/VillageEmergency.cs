/*
 * A ScriptedPerson subclass that adds nothing beyond its base constructor.
 */
namespace GARROTIXSpecialCards
{
	public class VillageEmergency : ScriptedPerson
	{
        public VillageEmergency() : base() {}
	}
}
