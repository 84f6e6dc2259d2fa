/*
 * An INativeView extension adding nothing beyond the base interface.
 */
namespace XLib.Native.Views
{
    public interface INativeTextView : INativeView
    {
    }
}
