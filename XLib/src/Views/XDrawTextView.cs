/*
 * View that paints its own text with the graphics API rather than a native label. Layout reports
 * the measured text size, a WordWrap change forces relayout, and a TextAlign change only redraws.
 * Both properties are read-only here, so their values come from the property store defaults unless
 * stored elsewhere.
 */
using System.Drawing;
using XLib.Drawing;

namespace XLib.Views
{
    public class XDrawTextView : XCustomView
    {
        public XDrawTextView()
            : this(null, null)
        {
        }

        public XDrawTextView(string name, string text)
            : base(name)
        {
            Text = text;
            PaddingAll = 3;
        }

        public XContentAlignment TextAlign
        {
            get { return this.GetProperty("TextAlign", XContentAlignment.TopLeft); }
        }

        public bool WordWrap
        {
            get { return BoolProperty("WordWrap", true); }
        }

        protected override Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            // Both measure and arrange passes return the text size wrapped to the layout width, or
            // unwrapped when WordWrap is off.
            return XPlatform.MeasureText(Font, Text, layoutRect.Width, WordWrap);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // The base handles the change first; only then do wrap changes request relayout and
            // alignment changes a redraw.
            base.OnPropertyChanged(propertyName);
            if (propertyName == "WordWrap")
                OnWordWrapChanged();
            else if (propertyName == "TextAlign")
                OnTextAlignChanged();
        }

        protected virtual void OnWordWrapChanged()
        {
            RequiresLayout();
        }

        protected virtual void OnTextAlignChanged()
        {
            Invalidate();
        }

        public override void OnDraw(XGraphics graphics)
        {
            base.OnDraw(graphics);
            // The text is laid out within graphics.Bounds using the current alignment.
            graphics.DrawText(Text, Font, graphics.Bounds, ForeColor, TextAlign);
        }
    }
}
