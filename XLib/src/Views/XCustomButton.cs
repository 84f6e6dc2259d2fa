/*
 * Self-drawn button whose look follows its state. Changes to enabled, focus, fore colour, button
 * colours, gradient, pressed, hover and selected all go through ApplyButtonStyling. That method
 * recomputes the text colour, the gradient background brush and the border colour. Mouse events
 * set Pressed and Hover, and a click calls OnClick. LayoutContent measures the text and an
 * optional image, given as a bitmap or a draw callback. It places the image left of or above the
 * text, storing _imageRect and _textRect for OnDraw, which paints the image, the callback and then
 * the text.
 */
using System;
using System.Drawing;
using XLib.Drawing;

namespace XLib.Views
{
    public class XCustomButton : XCustomView
    {
        public static readonly Color DefaultButtonColor = Color.WhiteSmoke;
        public static readonly Color DefaultButtonBorderColor = Color.LightGray;
        public static readonly Color DefaultSelectedColor = Color.Orange;

        /// <summary>
        /// Optional callback that draws into the image rectangle; its presence alone reserves image
        /// space in layout.
        /// </summary>
        private XViewDrawMethod _imageDrawMethod;
        /// <summary>
        /// Passed to text measurement; stays true in the shown code.
        /// </summary>
        private bool _wordWrap = true;
        private Rectangle _imageRect = Rectangle.Empty;
        private Rectangle _textRect = Rectangle.Empty;

        public XCustomButton()
            : this("", "Button", 0)
        {
        }

        public XCustomButton(string text)
            : this("", text, 0)
        {
        }

        public XCustomButton(string text, float fontSize)
            : this("", text, fontSize)
        {
        }

        public XCustomButton(string name, string text)
            : this(name, text, 0)
        {
        }

        public XCustomButton(string name, string text, float fontSize)
            : base(name)
        {
            // Suspending layout around the batch of property assignments avoids a relayout after
            // each one.
            SuspendLayout(null);
            Text = text;
            if (fontSize > 0)
                FontSize = fontSize;
            ForeColor = Color.Black;
            MarginsAll = 3;
            BordersAll = 1;
            PaddingAll = 6;
            // Sets the initial brush, border and text colour from the default state, since the
            // assignments above only reach styling through the fore colour.
            ApplyButtonStyling();
            ResumeLayout(null);
        }

        public Color ButtonColor
        {
            get { return this.GetProperty("ButtonColor", DefaultButtonColor); }
            set { SetProperty("ButtonColor", value); }
        }

        public Color ButtonBorderColor
        {
            get { return this.GetProperty("ButtonBorderColor", DefaultButtonBorderColor); }
            set { SetProperty("ButtonBorderColor", value); }
        }

        public bool GradientButton
        {
            get { return this.GetProperty("GradientButton", true); }
            set { SetProperty("GradientButton", value); }
        }

        /// <summary>
        /// Written only by ApplyButtonStyling; OnDraw uses it instead of ForeColor so disabled
        /// buttons draw grey text.
        /// </summary>
        private Color _textColor = Color.Black;

        public Color SelectedColor
        {
            get { return this.GetProperty("SelectedColor", DefaultSelectedColor); }
        }

        public bool EnableHover
        {
            get { return this.GetProperty("EnableHover", true); }
        }

        public Color TextDrawColor
        {
            get { return _textColor; }
        }

        public XViewDrawMethod ImageDrawMethod
        {
            set
            {
                _imageDrawMethod = value;
                Invalidate();
            }
        }

        public bool SquareButton
        {
            get { return this.GetProperty<bool>("SquareButton", false); }
            set { SetProperty("SquareButton", value); }
        }

        public XBitmap Image
        {
            get { return this.GetProperty<XBitmap>("Image", null); }
            set { SetProperty("Image", value); }
        }

        public float ImageOpacity
        {
            // Defaults to fully opaque.
            get { return this.Get<float>(1, "ImageOpacity"); }
        }

        public XContentAlignment ImageAlignment
        {
            get { return this.GetProperty("ImageAlignment", XContentAlignment.TopCenter); }
            set { SetProperty("ImageAlignment", value); }
        }

        public XContentAlignment ContentAlignment
        {
            get { return this.GetProperty("ContentAlignment", XContentAlignment.MiddleCenter); }
        }

        public Size ImageSize
        {
            get { return this.GetProperty("ImageSize", Size.Empty); }
            set { SetProperty("ImageSize", value); }
        }

        public bool Pressed
        {
            get { return this.GetProperty("Pressed", false); }
            set { SetProperty("Pressed", value); }
        }

        public bool Hover
        {
            get { return this.GetProperty("Hover", false); }
            set { SetProperty("Hover", value); }
        }

        public bool Selected
        {
            get { return this.GetProperty<bool>("Selected", false); }
        }

        protected override void OnTextChanged()
        {
            base.OnTextChanged();
            Invalidate();
        }

        protected override void OnEnabledChanged()
        {
            base.OnEnabledChanged();
            ApplyButtonStyling();
        }

        protected override void OnFocusedChanged()
        {
            base.OnFocusedChanged();
            ApplyButtonStyling();
        }

        protected override void OnFontChanged()
        {
            base.OnFontChanged();
            Invalidate();
        }

        protected override void OnForeColorChanged()
        {
            base.OnForeColorChanged();
            ApplyButtonStyling();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Colour and state properties restyle the button; image and shape properties trigger
            // relayout and/or a redraw.
            if (propertyName == "ButtonColor")
                OnButtonColorChanged();
            else if (propertyName == "ButtonBorderColor")
                OnButtonBorderColorChanged();
            else if (propertyName == "GradientButton")
                OnGradientButtonChanged();
            else if (propertyName == "SelectedColor")
                OnSelectedColorChanged();
            else if (propertyName == "SquareButton")
                OnSquareButtonChanged();
            else if (propertyName == "Image")
                OnImageChanged();
            else if (propertyName == "ImageAlignment")
                OnImageAlignmentChanged();
            else if (propertyName == "ImageSize")
                OnImageSizeChanged();
            else if (propertyName == "Pressed")
                OnPressedChanged();
            else if (propertyName == "Hover")
                OnHoverChanged();
            else if (propertyName == "EnableHover")
                OnEnableHoverChanged();
            else if (propertyName == "Selected")
                OnSelectedChanged();
            base.OnPropertyChanged(propertyName);
        }

        protected virtual void OnButtonColorChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnButtonBorderColorChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnGradientButtonChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnSelectedColorChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnSquareButtonChanged()
        {
            RequiresLayout();
        }

        protected virtual void OnImageChanged()
        {
            RequiresLayout();
            Invalidate();
        }

        protected virtual void OnImageAlignmentChanged()
        {
            RequiresLayout();
            Invalidate();
        }

        protected virtual void OnImageSizeChanged()
        {
            RequiresLayout();
            Invalidate();
        }

        protected virtual void OnPressedChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnHoverChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnEnableHoverChanged()
        {
            ApplyButtonStyling();
        }

        protected virtual void OnSelectedChanged()
        {
            ApplyButtonStyling();
        }

        protected override void OnUIEvent(XViewUIEventArgs e)
        {
            // Cancel clears Pressed like MouseUp, so an interrupted press does not leave the
            // button drawn pressed.
            if (e.EventType == XViewUIEventType.Click)
                OnClick();
            else if (e.EventType == XViewUIEventType.MouseDown)
                Pressed = true;
            else if (e.EventType == XViewUIEventType.MouseUp)
                Pressed = false;
            else if (e.EventType == XViewUIEventType.MouseEnter)
                Hover = true;
            else if (e.EventType == XViewUIEventType.MouseLeave)
                Hover = false;
            else if (e.EventType == XViewUIEventType.Cancel)
                Pressed = false;
            base.OnUIEvent(e);
        }

        protected virtual void OnClick()
        {
        }

        /// <summary>
        /// Derives all colours from the current state in one place. Disabled buttons get grey text,
        /// a flat background lightened 50% from ButtonColor and a light grey border. Otherwise the
        /// base colour is SelectedColor when selected, ButtonColor when not, lightened 50% while
        /// pressed. Hover blends it a quarter of the way toward SelectedColor.
        /// </summary>
        protected void ApplyButtonStyling()
        {
            Color bc, bgc1, bgc2;
            float ang = 90;
            Color bcc;
            if (!Enabled)
            {
                bc = Color.Gray;
                bgc1 = XUtils.Lighten(ButtonColor, .5);
                bgc2 = bgc1;
                bcc = Color.LightGray;
            }
            else
            {
                bc = ForeColor;
                Color c;
                if (Pressed)
                {
                    c = XUtils.Lighten(Selected ? SelectedColor : ButtonColor, 0.5);
                }
                else if (Selected)
                    c = SelectedColor;
                else
                    c = ButtonColor;
                // Hover tint applies on top of the pressed or selected colour, and only when
                // EnableHover is on.
                if (EnableHover && Hover)
                    c = XUtils.Interpolate(c, SelectedColor, 0.25);
                if (GradientButton)
                {
                    // Pressing flips the gradient from 90 to 270 degrees, reversing the light and
                    // dark ends.
                    if (Pressed)
                        ang = 270;
                    // The two ends are 50% lighter and 25% darker than the base colour; a flat
                    // button uses the base colour at both ends.
                    bgc1 = XUtils.Lighten(c, 0.5);
                    bgc2 = XUtils.Darken(c, 0.25);
                }
                else
                {
                    bgc1 = c;
                    bgc2 = c;
                }
                bcc = ButtonBorderColor;
            }
            _textColor = bc;
            BackgroundBrush = new XGradientBrush(bgc1, bgc2, ang);
            BorderColor = bcc;
        }

        protected override Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            // An empty layout rectangle returns an empty size and leaves the stored image and text
            // rectangles as they were.
            if (layoutRect.IsEmpty)
                return Size.Empty;
            Size txtSize;
            bool hasText = !string.IsNullOrEmpty(Text);
            if (hasText)
                txtSize = XPlatform.MeasureText(Font, Text, layoutRect.Width, _wordWrap);
            else
                txtSize = Size.Empty;
            Size imgSize;
            // An explicit ImageSize wins; otherwise a bitmap or draw callback reserves a square
            // one font height on a side.
            if (!ImageSize.IsEmpty)
                imgSize = ImageSize;
            else if (_imageDrawMethod != null || Image != null)
                imgSize = new Size(Font.Height, Font.Height);
            else
                imgSize = Size.Empty;
            Size size;
            if (!imgSize.IsEmpty)
            {
                if (XUtils.IsLeft(ImageAlignment))
                {
                    // The horizontal padding is used as the gap between image and text, and only
                    // when there is text.
                    int hPad = hasText ? DevicePadding.Horizontal : 0;
                    if (measureOnly)
                        size = new Size(imgSize.Width + hPad + txtSize.Width, Math.Max(imgSize.Height, txtSize.Height));
                    else if (!hasText)
                    {
                        _imageRect = layoutRect;
                        _textRect = Rectangle.Empty;
                        size = layoutRect.Size;
                    }
                    else
                    {
                        // Centred example: left 0, width 200, image 20, gap 10, text 100 gives w =
                        // 130 and l = 35. Then r = 165 and rt = 65, so the text spans 65–165; ri =
                        // 35 and rb = 55, so the image spans 35–55.
                        int w = imgSize.Width + hPad + txtSize.Width;
                        int l;
                        if (XUtils.IsLeft(ContentAlignment))
                            l = layoutRect.Left;
                        else
                            l = layoutRect.Left + (layoutRect.Width - w) / 2;
                        // The Min/Max clamps keep both rectangles inside the layout rectangle when
                        // the content is wider than it, cutting the image first.
                        int r = Math.Min(layoutRect.Right, l + w);
                        int rt = Math.Max(layoutRect.Left, r - txtSize.Width);
                        _textRect = new Rectangle(rt, layoutRect.Top, r - rt, layoutRect.Height);
                        int ri = Math.Max(layoutRect.Left, rt - hPad - imgSize.Width);
                        int rb = Math.Min(ri + imgSize.Width, rt);
                        _imageRect = new Rectangle(ri, layoutRect.Top, rb - ri, layoutRect.Height);
                        size = layoutRect.Size;
                    }
                }
                else
                {
                    if (measureOnly)
                        size = new Size(Math.Max(imgSize.Width, txtSize.Width), imgSize.Height + txtSize.Height);
                    else
                    {
                        Rectangle r = layoutRect;
                        if (hasText)
                            r.Height = Math.Min(layoutRect.Height / 2, layoutRect.Height - txtSize.Height);
                        // The image gets a centred square the size of the band's smaller side.
                        int d = Math.Min(r.Width, r.Height);
                        _imageRect = XUtils.CenterRectangle(r, new Size(d, d));
                        _textRect = new Rectangle(layoutRect.Left, r.Bottom, layoutRect.Width, layoutRect.Height - r.Height);
                        size = layoutRect.Size;
                    }
                }
            }
            else if (measureOnly)
                size = txtSize;
            else
            {
                _textRect = layoutRect;
                size = layoutRect.Size;
            }
            // The width floor is applied before squaring, so a square button is at least that wide
            // in both directions.
            if (measureOnly && size.Width < MinimumContentWidth)
                size.Width = MinimumContentWidth;
            if (measureOnly)
            {
                if (SquareButton)
                {
                    // Squaring uses the larger side, e.g. 80x30 becomes 80x80.
                    int d = Math.Max(size.Width, size.Height);
                    size = new Size(d, d);
                }
            }
            else
            {
                // Shifts both rectangles by the offset between ContentRect and the layout
                // rectangle, so they match the coordinates OnDraw uses.
                int dx = ContentRect.X - layoutRect.X;
                int dy = ContentRect.Y - layoutRect.Y;
                _imageRect.Offset(dx, dy);
                _textRect.Offset(dx, dy);
            }
            return size;
        }

        public override void OnDraw(XGraphics graphics)
        {
            base.OnDraw(graphics);
            // The bitmap is drawn first, then the callback, then the text, so text ends up on top.
            if (Image != null)
                graphics.DrawImage(Image, _imageRect, Rectangle.Empty, ImageOpacity);
            _imageDrawMethod?.Invoke(this, graphics, _imageRect);
            graphics.DrawText(Text, Font, _textRect, _textColor, ContentAlignment);
        }
    }
}
