/*
 * An INativeView subtype with no members of its own.
 */
namespace XLib.Native.Views
{
    public interface INativeCustomView : INativeView
    {
    }
}
