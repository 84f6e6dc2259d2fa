/*
 * Device class the UI targets.
 */
namespace XLib
{
    public enum XUserInterfaceIdiom
    {
        None = 0,
        Phone,
        Tablet,
        Desktop,
    }
}
