/*
 * Platform permissions an app can request.
 */
namespace XLib
{
    public enum XPermission
    {
        ReadExternalStorage = 0,
        WriteExternalStorage = 1,
    }
}
