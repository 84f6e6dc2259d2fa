/*
 * Declares a member-less interface that inherits everything from INativeView.
 */
namespace XLib.Native.Views
{
    public interface INativeTextEditView : INativeView
    {
    }
}
