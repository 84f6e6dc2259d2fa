/*
 * Declares an empty interface extending INativeView; it adds no members.
 */
namespace XLib.Native.Views
{
    public interface INativeButtonView : INativeView
    {
    }
}
