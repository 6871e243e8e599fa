/*
 * Draws a small copy of the picture show's image, fitted to this control, with a red frame around
 * the part the picture show currently displays; dragging that frame scrolls the picture show.
 * ImageBounds fits the image into the client area, and ViewRectangle maps the picture show's
 * ImageRectangle and client size into that fitted area with one scale factor. OnPaint draws both
 * rectangles. A drag is a strict sequence: OnMouseDown decides whether a drag starts and records
 * where the frame was grabbed, OnMouseMove turns the frame's new position back into a scroll
 * position with the inverse scale, and OnMouseUp ends it. PictureShow must be set, and must hold
 * an image, before anything is drawn or dragged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// Draws the picture show's whole image small, with a rectangle around the part it shows;
    /// dragging the rectangle scrolls the picture show.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class CrystalPictureTracker : Control
    {
        /// <summary>
        /// Stays null until PictureShow is set; while it is null, ImageBounds and ViewRectangle
        /// return Rectangle.Empty and OnPaint draws nothing.
        /// </summary>
        CrystalPictureShow _pictureShow = null;
        bool _dragging = false;
        /// <summary>
        /// Distance from the frame's top-left corner to the point where it was grabbed, so that the
        /// frame keeps its place under the cursor instead of jumping its corner to it.
        /// </summary>
        Size _dragOffset = Size.Empty;

        public CrystalPictureTracker()
        {
            // The whole control is painted in OnPaint into a double buffer, and ResizeRedraw is
            // needed because the fitted image depends on the client size.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public CrystalPictureShow PictureShow {
            get { return _pictureShow; }
            // Setting the picture show does not invalidate this control, so the new image appears
            // only at the next repaint.
            set { _pictureShow = value; }
        }

        private Rectangle ImageBounds {
            get {
                if (_pictureShow == null || _pictureShow.Image == null)
                    return Rectangle.Empty;

                // The image is scaled to the largest centred rectangle that keeps its aspect ratio
                // inside the client area.
                return CrystalTools.FitRectangle(_pictureShow.Image.Size, ClientRectangle);
            }
        }

        /// <summary>
        /// The part of the image the picture show shows, in this control's coordinates, kept inside the image.
        /// </summary>
        public Rectangle ViewRectangle {
            get {
                Rectangle image = ImageBounds;
                Rectangle shown = _pictureShow == null ? Rectangle.Empty : _pictureShow.ImageRectangle;
                if (image.IsEmpty || shown.IsEmpty)
                    return Rectangle.Empty;

                // Tracker pixels per displayed picture show pixel; for example, an image shown
                // 4000 wide and fitted 200 wide here gives 0.05.
                float scale = (float)image.Width / shown.Width;
                // With scale 0.05 and the image starting at X = -1000 in the picture show, the
                // frame starts 50 pixels right of the thumbnail's left edge.
                Rectangle view = new Rectangle(image.X - (int)(shown.X * scale), image.Y - (int)(shown.Y * scale),
                                               (int)(_pictureShow.ClientSize.Width * scale), (int)(_pictureShow.ClientSize.Height * scale));
                // Clipping keeps the frame inside the thumbnail when the client is larger than the
                // displayed image, which happens when it is zoomed out.
                view.Intersect(image);
                return view;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle image = ImageBounds;
            if (image.IsEmpty)
                return;

            // ImageBounds is empty whenever _pictureShow or its Image is null, so both are set
            // here.
            e.Graphics.DrawImage(_pictureShow.Image, image);
            Rectangle view = ViewRectangle;
            // One pixel is taken off the width and height so that the pen's right and bottom edges
            // fall inside the view rectangle.
            e.Graphics.DrawRectangle(Pens.Red, view.X, view.Y, view.Width - 1, view.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Rectangle view = ViewRectangle;
            // A press outside the frame starts no drag, so the following moves are ignored; the
            // offset is stored either way but is used only while dragging.
            _dragging = view.Contains(e.Location);
            _dragOffset = new Size(e.X - view.X, e.Y - view.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging)
                return;

            Rectangle image = ImageBounds;
            // The inverse of ViewRectangle's scale: picture show pixels per tracker pixel, 20 in
            // the example above.
            float scale = (float)_pictureShow.ImageRectangle.Width / image.Width;
            // The frame's new left edge, measured from the thumbnail's edge, is scaled up; with
            // image.X = 10, an offset of 5 and e.X = 65 that gives 50 * 20 = 1000, and WinForms
            // then reports AutoScrollPosition negated, as (-1000, …).
            _pictureShow.AutoScrollPosition = new Point((int)((e.X - _dragOffset.Width - image.X) * scale),
                                                        (int)((e.Y - _dragOffset.Height - image.Y) * scale));
            // The picture show is repainted at its new scroll position.
            _pictureShow.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends the drag.
            _dragging = false;
        }
    }
}
