namespace GARROTIX
{
    /* The ambience loop that Sounds.PlayEnvironment plays; None stops it. */
    public enum GameEnvironment
    {
        None,
        MainMenu,
        EndOfDay,
        Tavern,
        SeasonSpring,
        SeasonSummer,
        SeasonAutumn,
        SeasonWinter
    }
}
