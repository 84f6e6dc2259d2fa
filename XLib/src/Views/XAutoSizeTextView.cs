/*
 * Scales the font of a text view so its text fits the content area, searching between MinFontSize
 * and MaxFontSize. A refit is triggered by changes to those limits or TextShadows, by text
 * changes, by a change of font name or boldness, and by every layout pass that is not
 * measure-only. RecalcFontSize computes the fitted size and the shadow size under a lock into
 * private fields. UpdateFontProperties then copies them out and applies them to FontSize and
 * TextShadowSize, either directly on the UI thread or through a posted callback.
 */
using System;
using System.Drawing;
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
    public class XAutoSizeTextView : XTextView
    {
        /// <summary>
        /// Guards _text, _fontSize, _textShadowSize and _currentTextSize so a refit running off the
        /// UI thread and the UI-thread update never see a half-written set.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Last font name and bold flag seen by OnFontChanged. A font change that leaves both
        /// unchanged, such as a new size alone, does not trigger a refit.
        /// </summary>
        private string _currentFontName = "";
        /// <summary>
        /// Text size measured at the fitted font; only its height is used, to derive the shadow
        /// size.
        /// </summary>
        private Size _currentTextSize = Size.Empty;
        private bool _currentFontBold;
        private float _fontSize;
        private int _textShadowSize;
        private string _text;

        public XAutoSizeTextView()
            : this(null, null)
        {
        }

        public XAutoSizeTextView(string text)
            : this(null, text)
        {
        }

        /// <summary>
        /// Defaults suit auto-sizing: fill the parent, centre the text, wrap words and drop
        /// padding, so the fitted text gets the whole area.
        /// </summary>
        public XAutoSizeTextView(string name, string text)
            : base(name)
        {
            FillParent = true;
            Text = text;
            TextAlign = XContentAlignment.MiddleCenter;
            WordWrap = true;
            PaddingAll = 0;
        }

        public float MinFontSize
        {
            // Read-only here; the lower bound passed to the fit, 2 unless the property store holds
            // another value.
            get { return this.GetProperty("MinFontSize", 2f); }
        }

        public float MaxFontSize
        {
            get { return this.GetProperty("MaxFontSize", 250f); }
            set { SetProperty("MaxFontSize", value); }
        }

        public bool TextShadows
        {
            get { return this.GetProperty("TextShadows", false); }
            set { SetProperty("TextShadows", value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // These three properties change either the fit limits or the shadow size, so the font
            // is refitted against the current ContentRect before the base handles the change.
            if (propertyName == "MinFontSize" ||
                propertyName == "MaxFontSize" ||
                propertyName == "TextShadows")
            {
                RecalcFontSize(ContentRect);
            }
            base.OnPropertyChanged(propertyName);
        }

        protected override void OnTextChanged()
        {
            XPlatform.MeasureText(Font, Text, UnconstrainedSize.Width, true);
            RecalcFontSize(ContentRect);
        }

        protected override void OnFontChanged()
        {
            // Only a new face or weight changes how text measures per point, so size-only font
            // changes are ignored here.
            if (_currentFontName != Font.Name || _currentFontBold != Font.Bold)
            {
                _currentFontName = Font.Name;
                _currentFontBold = Font.Bold;
                RecalcFontSize(ContentRect);
            }
        }

        public override void OnSizeChanged()
        {
            base.OnSizeChanged();
        }

        /// <summary>
        /// Measure-only passes return the base measurement at the current font; only arranging
        /// passes refit, using the rectangle actually being laid out.
        /// </summary>
        protected override System.Drawing.Size LayoutContent(System.Drawing.Rectangle layoutRect, bool measureOnly)
        {
            if (!measureOnly)
            {
                RecalcFontSize(layoutRect);
            }
            return base.LayoutContent(layoutRect, measureOnly);
        }

        private void RecalcFontSize(Rectangle contentRect)
        {
            // An empty rectangle happens before the view has been laid out; fitting to it is
            // skipped and the previous font size is kept.
            if (contentRect.IsEmpty)
                return;

            lock (_lock)
            {
                _text = Text;
                // Padding is subtracted from the rectangle, e.g. a 200x100 rect with horizontal
                // padding 10 and vertical 6 fits the text into 190x94.
                int w = contentRect.Width - DevicePadding.Horizontal;
                int h = contentRect.Height - DevicePadding.Vertical;
                _fontSize = XFont.FontSizeToFit(_text, w, h, Font, MinFontSize, MaxFontSize, OmitAscenderSpace, OmitDescenderSpace);
                XFont fittedFont = new XFont(Font, _fontSize);
                _currentTextSize = XPlatform.MeasureText(fittedFont, _text, UnconstrainedSize.Width, true);
                // The shadow is 1% of the text height, rounded up: a 45-pixel-high text gives
                // ceil(0.45) = 1, a 150-pixel one gives ceil(1.5) = 2; it is 0 when shadows are
                // off.
                _textShadowSize = TextShadows ? (int)Math.Ceiling(0.01f * _currentTextSize.Height) : 0;
            }
            // The results are applied outside the lock. When called off the UI thread, the
            // property update is posted so FontSize and TextShadowSize are only set on the UI
            // thread.
            if (OnUIThread)
                UpdateFontProperties("O");
            else
                PostToUIThread(() => UpdateFontProperties("X"));
        }

        private void UpdateFontProperties(string indicator)
        {
            // Values are copied under the lock and assigned afterwards, so setting the properties
            // never runs while the lock is held.
            float fontSize;
            int textShadowSize;
            string txt;
            lock (_lock)
            {
                fontSize = _fontSize;
                textShadowSize = _textShadowSize;
                txt = _text;
            }
            FontSize = fontSize;
            TextShadowSize = textShadowSize;
        }
    }
}
