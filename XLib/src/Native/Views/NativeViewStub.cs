/*
 * Provides an INativeView whose layout, drawing, focus and state methods do nothing. It reports a
 * zero preferred size and no padding support, while ViewRect simply keeps whatever is assigned to
 * it.
 */
namespace XLib.Native.Views
{
    using System.Drawing;
    using XLib.Views;

    /// <summary>
    /// Stub implementation. Can be used when there is no platform specific implementation.
    /// </summary>
    public class NativeViewStub : INativeView
    {
        public NativeViewStub(XView xView)
        {
            this._xView = xView;
        }
        public Rectangle ViewRect { get; set; }

        public Size GetPreferredContentSize(Size availableSize)
        {
            // Returns zero width and height whatever availableSize is.
            return Size.Empty;
        }
        public void SuspendLayout()
        {
        }
        public void ResumeLayout()
        {
        }
        public void Invalidate()
        {
        }
        public void Focus()
        {
        }
        public bool SupportsPadding
        {
            get
            {
                return false;
            }
        }
        public void OnContentRectChanged()
        {
        }
        /// <summary>
        /// Save and restore are both empty, so nothing about this view survives an instance-state
        /// round trip.
        /// </summary>
        public void SaveInstanceState(ISettings state, string objectPath)
        {
        }
        public void RestoreInstanceState(ISettings state, string objectPath)
        {
        }
        private XView _xView;
    }
}
