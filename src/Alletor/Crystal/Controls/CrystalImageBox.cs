/*
 * Every change to Image, ImageSizeMode or ZoomFactor, and every resize, goes through UpdateZoom.
 * UpdateZoom sets the scroll extent (the zoomed size in Scrollable mode, nothing otherwise),
 * repaints, and raises ZoomChanged. The event says whether the drawn rectangle overflows the view
 * and at what scale the image is drawn. ImageRectangle is the single source for both painting and
 * that event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// Displays an image fitted to the view (RatioStretch) or at ZoomFactor with scroll bars (Scrollable).
    /// </summary>
    public class CrystalImageBox : ScrollableControl
    {
        Image _image = null;
        SizeMode _imageSizeMode = SizeMode.RatioStretch;
        float _zoomFactor = 1.0f;

        public event EventHandler ZoomChanged;

        public CrystalImageBox()
        {
            // Double buffering avoids flicker, ResizeRedraw repaints on every resize, and
            // Selectable lets the box take focus for keys.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            AutoScroll = true;
        }

        public Image Image {
            get { return _image; }
            set {
                _image = value;
                UpdateZoom();
            }
        }

        public SizeMode ImageSizeMode {
            get { return _imageSizeMode; }
            set {
                _imageSizeMode = value;
                UpdateZoom();
            }
        }

        public float ZoomFactor {
            get { return _zoomFactor; }
            set {
                _zoomFactor = value;
                UpdateZoom();
            }
        }

        /// <summary>
        /// Where the image is drawn, in client coordinates: scrolled, and centred when smaller than the view.
        /// </summary>
        public Rectangle ImageRectangle {
            get {
                if (_image == null)
                    return Rectangle.Empty;

                if (_imageSizeMode == SizeMode.RatioStretch)
                    return CrystalTools.FitRectangle(_image.Size, ClientRectangle);

                // In Scrollable mode the scroll extent equals the zoomed size. AutoScrollPosition
                // is zero or negative, so it shifts the image up and left as the view scrolls.
                // With a client area of 800×600 and a 400×300 drawn image, the image sits at (200,
                // 150).
                Size size = AutoScrollMinSize;
                return new Rectangle(AutoScrollPosition.X + Math.Max(0, (ClientSize.Width - size.Width) / 2),
                                     AutoScrollPosition.Y + Math.Max(0, (ClientSize.Height - size.Height) / 2),
                                     size.Width, size.Height);
            }
        }

        private void UpdateZoom()
        {
            if (_image != null && _imageSizeMode == SizeMode.Scrollable)
                AutoScrollMinSize = new Size((int)(_image.Width * _zoomFactor), (int)(_image.Height * _zoomFactor));
            else
                AutoScrollMinSize = Size.Empty;
            Invalidate();

            Rectangle rect = ImageRectangle;
            // True when the drawn image is wider or taller than the client area.
            bool magnify = rect.Width > ClientSize.Width || rect.Height > ClientSize.Height;
            // The scale is drawn width over image width: a 2000-pixel-wide image drawn 500 wide
            // gives 0.25. With no image the scale is 0.
            OnZoomChanged(new CrystalZoomEventArgs(magnify, _imageSizeMode, _image == null ? 0.0F : (float)rect.Width / _image.Width));
        }

        protected virtual void OnZoomChanged(CrystalZoomEventArgs e)
        {
            if (ZoomChanged != null)
                ZoomChanged(this, e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new client size changes both the fitted rectangle and the centring.
            UpdateZoom();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image != null)
                e.Graphics.DrawImage(_image, ImageRectangle);
        }
    }
}
