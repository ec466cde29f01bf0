/*
 * The four skins, named for buildings from house to cathedral.
 */
namespace GARROTIX
{
    public enum SkinID
    {
        House,
        Church,
        Abbey,
        Cathedral
    }
}
