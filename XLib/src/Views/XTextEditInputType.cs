/*
 * Input kinds a text edit can request.
 */
using XLib.Native.Views;

namespace XLib.Views
{
    public enum XTextEditInputType
    {
        Text = 0,
        TextUri = 1,
        Number = 2,
    }
}
