/*
 * Lays out a horizontal bar of buttons inside a single-row table that gains one column per button
 * or empty space. Buttons come from CreateButton, which subclasses override to supply other button
 * types. Big buttons fill their cell, while small ones fill only the width, use a smaller font and
 * sit at the bottom centre. The _buttons list tracks columns in order, with null entries standing
 * for empty spaces.
 */
using System.Collections.Generic;
using System.Drawing;
using XLib.Drawing;

namespace XLib.Views
{
    public class XButtonBar : XLinearLayoutView
    {
        /// <summary>
        /// Index i matches table column i; empty spaces are stored as null so the two stay aligned.
        /// </summary>
        private List<XView> _buttons;
        private XTableLayoutView _buttonLayout;
        protected XThickness PaddingBigButton;
        protected XThickness PaddingSmallButton;

        public XButtonBar()
        {
            BackColor = Color.White;
            Borders = new XThickness(0, 1, 0, 0);
            BorderColor = Color.LightGray;
            // Subclasses replace these two paddings in their constructors; AddButton copies the
            // current value onto each new button.
            PaddingBigButton = new XThickness(0, (int)(DefaultFontSize / 4));
            PaddingSmallButton = new XThickness(0);
            _buttons = new List<XView>();
            _buttonLayout = new XTableLayoutView();
            _buttonLayout.FillParent = true;
            _buttonLayout.RowCount = 1;
            // The table starts with no columns and grows by one for each AddButton or
            // AddEmptySpace call.
            _buttonLayout.ColumnCount = 0;
            _buttonLayout.PaddingAll = (int)(DefaultFontSize / 4);
            Add(_buttonLayout);
        }

        protected virtual XView CreateButton(string text)
        {
            return new XButtonView(text);
        }

        public override void Clear()
        {
            // The button list is emptied with the columns, so it stays in step with them.
            _buttonLayout.ColumnCount = 0;
            _buttons.Clear();
        }

        public XView AddSmallButton(string text)
        {
            return AddButton(null, text, false);
        }

        public XView AddSmallButton(string name, string text)
        {
            return AddButton(name, text, false);
        }

        public XView AddButton(string text)
        {
            return AddButton(null, text, true);
        }

        public XView AddButton(string name, string text)
        {
            return AddButton(name, text, true);
        }

        public XView AddButton(string name, string text, bool bigButton)
        {
            // The column index is taken before the count grows, so the first button lands in
            // column 0. The default name uses the grown count, so the first unnamed button is
            // "#Button1".
            int col = _buttonLayout.ColumnCount;
            _buttonLayout.ColumnCount += 1;
            XView view = CreateButton(text);
            view.GoneWhenNotVisible = false;
            view.Name = name ?? ("#Button" + _buttonLayout.ColumnCount);
            _buttonLayout.SetCellView(0, col, view);
            // Every button column gets width 1f, the same value AddEmptyButtonSpace passes for its
            // space column.
            _buttonLayout.SetColumnWidth(col, 1f);
            _buttons.Add(view);
            if (bigButton)
            {
                view.Padding = PaddingBigButton;
                view.FillParent = true;
            }
            else
            {
                view.Padding = PaddingSmallButton;
                view.WidthFillParent = true;
                // Scales the button's own font to 80%, e.g. 15 becomes 12; a fresh button starts
                // from its default font size.
                view.FontSize *= 0.8f;
                _buttonLayout.SetCellAlignment(view, XTableCellAlignment.BottomCenter);
            }
            return view;
        }

        public void AddEmptyButtonSpace()
        {
            AddEmptySpace(1f);
        }

        public void AddEmptySpace(float size)
        {
            // A null entry plus a new column reserves space without a view, keeping list and
            // columns in step.
            _buttons.Add(null);
            _buttonLayout.ColumnCount += 1;
            _buttonLayout.SetColumnWidth(_buttonLayout.ColumnCount - 1, size);
        }
    }
}
