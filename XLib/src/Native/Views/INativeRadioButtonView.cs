/*
 * Empty interface deriving from INativeView, distinguishing implementers by type alone.
 */
namespace XLib.Native.Views
{
    public interface INativeRadioButtonView : INativeView
    {
    }
}
