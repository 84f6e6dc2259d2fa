/*
 * Another empty INativeView extension that only tags implementing types.
 */
namespace XLib.Native.Views
{
    public interface INativeCheckboxView : INativeView
    {
    }
}
