/*
 * Low is another name for Virtue, with the same value 1.
 */
namespace GARROTIX
{
    public enum CategoryExtreme
    {
        Sin,
        Virtue,
        Low = Virtue
    }
}
