/*
 * The four kinds of card view: regular, story, tutorial and special event.
 */
namespace GARROTIX
{
    public enum CardViewType
    {
        Regular,
        Story,
        Tutorial,
        SpecialEvent
    }
}
