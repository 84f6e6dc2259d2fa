/*
 * Base for views that paint themselves; the native view is a platform custom view created on first
 * NativeView access and reused afterwards.
 */
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
    public abstract class XCustomView : XView
    {
        private INativeCustomView _nativeCustomView;

        public XCustomView()
        {
        }

        public XCustomView(string name)
            : base(name)
        {
        }

        public override INativeView NativeView
        {
            get
            {
                // Created lazily, so the platform factory is not called until a native view is
                // needed.
                if (_nativeCustomView == null)
                    _nativeCustomView = XPlatform.NativeViews.CreateCustomView(this);
                return _nativeCustomView;
            }
        }
    }
}
