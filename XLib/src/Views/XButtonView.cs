/*
 * Button backed by a platform-native control. The native button view is created by the platform
 * factory on the first NativeView access and reused afterwards. Default margins and padding come
 * from static properties shared by all instances; these start at zero and can be restored with
 * ResetXButtonViewDefaults.
 */
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
    public class XButtonView : XView
    {
        protected INativeButtonView _nativeButtonView;
        private bool _squareButton;

        public static XThickness XButtonViewDefaultMargins { get; set; }

        public static XThickness XButtonViewDefaultPadding { get; set; }

        /// <summary>
        /// Runs once before first use, so the shared defaults are never null when DefaultMargins or
        /// DefaultPadding is read.
        /// </summary>
        static XButtonView()
        {
            ResetXButtonViewDefaults();
        }

        public static void ResetXButtonViewDefaults()
        {
            XButtonViewDefaultMargins = new XThickness(0);
            XButtonViewDefaultPadding = new XThickness(0);
        }

        public override XThickness DefaultMargins
        {
            get
            {
                return XButtonViewDefaultMargins;
            }
        }

        public override XThickness DefaultPadding
        {
            get
            {
                return XButtonViewDefaultPadding;
            }
        }

        public XButtonView()
            :this(null, "", -1)
        {
        }

        public XButtonView(string text)
            : this(null, text, -1)
        {
        }

        public XButtonView(string name, string text)
            : this(name, text, -1)
        {
        }

        public XButtonView(string name, string text, float fontSize)
            : base(name)
        {
            Text = text;
            // Zero or negative, as the -1 passed by the shorter constructors, keeps the inherited
            // font size.
            if (fontSize > 0)
                FontSize = fontSize;
        }

        public override INativeView NativeView
        {
            get
            {
                if (_nativeButtonView == null)
                    _nativeButtonView = XPlatform.NativeViews.CreateButtonView(this);
                return _nativeButtonView;
            }
        }

        public bool SquareButton
        {
            get { return _squareButton; }
            set
            {
                // Layout is requested only on an actual change, so assigning the same value does
                // nothing.
                if (_squareButton != value)
                {
                    _squareButton = value;
                    RequiresLayout();
                }
            }
        }
    }
}
