/*
 * Shows a bitmap scaled to fit the content area while keeping its aspect ratio, capped by a
 * maximum size and placed by an alignment. An explicit override size takes precedence over the
 * bitmap's own proportions. LayoutContent reports a desired size on measure passes and, on arrange
 * passes, calls RecalcImageRect to store the drawing rectangle. OnDraw draws into that rectangle,
 * optionally inset by a border whose path is built lazily and discarded whenever the rectangle is
 * recomputed.
 */
using System;
using System.Drawing;
using XLib.Drawing;

namespace XLib.Views
{
    public class XBitmapView : XCustomView
    {
        private XBitmap _image;
        private Rectangle _imageRect;
        private int _imageBorderSize;
        /// <summary>
        /// Cached outline for the border, rebuilt on the next draw after RecalcImageRect clears it.
        /// </summary>
        private XGraphicsPath _imageBorderPath;
        /// <summary>
        /// When non-empty, this size is used instead of the bitmap's proportions in both measuring
        /// and placement.
        /// </summary>
        private Size _overrideImageSize = Size.Empty;
        /// <summary>
        /// Starts unconstrained; caps the layout rectangle before the scale factor is taken.
        /// </summary>
        private Size _maxImageSize = XObject.UnconstrainedSize;
        private XContentAlignment _imageAlign = XContentAlignment.MiddleCenter;
        private float _opacity = 1f;

        public XBitmapView()
        {
        }

        public XBitmapView(XBitmap image, Size imageSize)
        {
            _image = image;
            _overrideImageSize = imageSize;
        }

        public Size OverrideImageSize
        {
            set
            {
                _overrideImageSize = value;
                RequiresLayout();
                Invalidate();
            }
        }

        public float Opacity
        {
            get
            {
                return _opacity;
            }
        }

        protected override Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            Size imageSize;
            if (measureOnly)
            {
                if (!_overrideImageSize.IsEmpty)
                    imageSize = _overrideImageSize;
                else if (_image != null && _image.Width > 0 && _image.Height > 0)
                {
                    // Scaling applies only when the layout width or the maximum width is bounded;
                    // with both unbounded there is nothing to scale against, so a font-height
                    // square is reported instead.
                    if (!IsUnconstrained(layoutRect.Width) || !IsUnconstrained(_maxImageSize.Width))
                    {
                        if (layoutRect.Width > _maxImageSize.Width)
                            layoutRect.Width = _maxImageSize.Width;
                        if (layoutRect.Height > _maxImageSize.Height)
                            layoutRect.Height = _maxImageSize.Height;
                        // The smaller ratio keeps the whole bitmap inside while keeping its
                        // aspect, e.g. a 600x300 bitmap in 300x200 gives min(0.5, 0.667) = 0.5, so
                        // 300x150.
                        float sf = Math.Min(layoutRect.Width / (float)_image.Width, layoutRect.Height / (float)_image.Height);
                        int w = (int)(_image.Width * sf);
                        int h = (int)(_image.Height * sf);
                        imageSize = new Size(w, h);
                    }
                    else
                        imageSize = new Size(Font.Height, Font.Height);
                }
                else
                    imageSize = new Size(Font.Height, Font.Height);
                // The width floor applies to every measured result, including the override and
                // font-height fallbacks.
                if (imageSize.Width < MinimumContentWidth)
                    imageSize.Width = MinimumContentWidth;
            }
            else
            {
                if (!_overrideImageSize.IsEmpty)
                    imageSize = _overrideImageSize;
                else
                    imageSize = base.LayoutContent(layoutRect, measureOnly);
                // On arrange passes the drawing rectangle is placed in the rectangle being laid
                // out, independent of the size returned.
                RecalcImageRect(layoutRect);
            }
            return imageSize;
        }

        public XBitmap Image
        {
            set
            {
                _image = value;
                RequiresLayout();
                Invalidate();
            }
        }

        public override void OnDraw(XGraphics graphics)
        {
            base.OnDraw(graphics);
            if (_image != null)
            {
                if (_imageBorderSize <= 0)
                    graphics.DrawImage(_image, _imageRect, _imageRect, Opacity);
                else
                {
                    if (_imageBorderPath == null)
                        _imageBorderPath = PathRectangle(_imageRect, _imageBorderSize);
                    // The bitmap is drawn inset by the border width on every side, e.g. a 100x80
                    // rect with border 4 becomes 92x72 offset by (4, 4), leaving room for the pen.
                    Rectangle r = _imageRect;
                    r.Width -= _imageBorderSize * 2;
                    r.Height -= _imageBorderSize * 2;
                    r.Offset(_imageBorderSize, _imageBorderSize);
                    graphics.DrawImage(_image, r, r, Opacity);

                    XPen pen = new XPen(BorderColor, _imageBorderSize);
                    pen.LineCap = XLineCap.Square;
                    pen.LineJoin = XLineJoin.Mitre;
                    graphics.DrawPath(pen, _imageBorderPath);
                }
            }
        }

        protected virtual void RecalcImageRect(Rectangle layoutRect)
        {
            // A zero or negative layout size leaves the previous rectangle and cached border path
            // untouched.
            if ((layoutRect.Width <= 0) || (layoutRect.Height <= 0))
                return;

            if (!_overrideImageSize.IsEmpty)
            {
                Size imageSize = _overrideImageSize;
                _imageRect = XUtils.ScaleToFitRectangle(layoutRect, imageSize, _imageAlign);
            }
            else if (_image != null && _image.Width > 0 && _image.Height > 0)
            {
                // Same capping and aspect-preserving scale as the measure pass, so the placed
                // image matches the size that was reported.
                if (layoutRect.Width > _maxImageSize.Width)
                    layoutRect.Width = _maxImageSize.Width;
                if (layoutRect.Height > _maxImageSize.Height)
                    layoutRect.Height = _maxImageSize.Height;
                float sf = Math.Min(layoutRect.Width / (float)_image.Width, layoutRect.Height / (float)_image.Height);
                int w = (int)(_image.Width * sf);
                int h = (int)(_image.Height * sf);
                _imageRect = XUtils.ScaleToFitRectangle(layoutRect, new Size(w, h), _imageAlign);
            }
            // Shifts the rectangle by the content rectangle's origin, and drops the border path
            // because it was built for the old rectangle.
            _imageRect.Offset(ContentRect.Location);
            _imageBorderPath = null;
        }
    }
}
