/*
 * Makes a sin confessable only in one season: Check ignores the person and compares the game
 * clock's current season with the stored one.
 */
namespace GARROTIX
{
    public class SeasonSinConstraint : ISinConstraint
    {
        private GameTime.Season season;

        public SeasonSinConstraint(GameTime.Season season)
        {
            this.season = season;
        }

        public override bool Check(IPerson person)
        {
            return Game.Get().time.GetSeasonType() == season;
        }
    }
}
