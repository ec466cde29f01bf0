namespace GARROTIX
{
    /* The seven sins in the order of DeadlySins.categories (0..6). */
    public enum DeadlySin
    {
        Boast,
        Avarice,
        Lust,
        Anger,
        Nonchalance,
        Consumption,
        Envy,
        Invalid
    }
}
