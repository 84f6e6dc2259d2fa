/*
 * Supplies self-drawn square buttons, with a 10% larger font and uneven padding, whenever the base
 * class asks for a new button.
 */
using XLib.Drawing;

namespace XLib.Views
{
    public class XCustomNumericUpDown : XNumericUpDown
    {
        public XCustomNumericUpDown(string name)
            : base(name)
        {
        }

        protected override XView NewButton(string name, string text)
        {
            XCustomButton b = new XCustomButton(name, text);
            b.FontSize *= 1.1f;
            b.SquareButton = true;
            b.Padding = new XThickness(6, 4, 6, 8);
            return b;
        }
    }
}
