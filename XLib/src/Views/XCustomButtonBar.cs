/*
 * Button bar that uses self-drawn buttons and larger button paddings than its base class.
 */
using XLib.Drawing;

namespace XLib.Views
{
    public class XCustomButtonBar : XButtonBar
    {
        public XCustomButtonBar()
        {
            // Replaces the paddings set by the base constructor before any button is added, since
            // AddButton copies them onto each button.
            PaddingBigButton = new XThickness(0, (int)(DefaultFontSize * 2 / 3));
            PaddingSmallButton = new XThickness(0, (int)(DefaultFontSize / 3));
        }

        protected override XView CreateButton(string text)
        {
            return new XCustomButton(text);
        }
    }
}
