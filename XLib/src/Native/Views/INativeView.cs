/*
 * Base platform view contract covering its rectangle, preferred size, layout suspension,
 * invalidation, focus, padding support and state persistence through ISettings.
 */
using System.Drawing;
using XLib.Views;
using XLib.Drawing;

namespace XLib.Native.Views
{
    public interface INativeView
    {
        Rectangle ViewRect { get; set; }
        Size GetPreferredContentSize (Size availableSize);
        void SuspendLayout ();
        void ResumeLayout ();
        void Invalidate ();

        void Focus ();

        bool SupportsPadding { get; }
        void OnContentRectChanged ();

        void SaveInstanceState (ISettings state, string objectPath);
        void RestoreInstanceState (ISettings state, string objectPath);
    }
}
