/*
 * RefreshView turns the model into _bounds, one rectangle per model index in unscrolled content
 * coordinates, and into _visibleImages, the model indices of images actually laid out. Painting,
 * hit testing and scrolling all use _bounds shifted by AutoScrollPosition. OnPaint walks _bounds
 * and indexes the model with the same index, so RefreshView must run after every change to the
 * model. SelectImage clears every other selection, focuses and scrolls to the item, and raises
 * CrystalImageClicked. Keyboard moves count positions in _visibleImages, with Up and Down stepping
 * by the current column count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// Shows a collector's grid model as thumbnails under a header row for each folder.
    /// </summary>
    public class CrystalImageGridView : UserControl
    {
        /// <summary>
        /// At zoom 1 a cell is 180 pixels square, plus a 16-pixel caption strip below it.
        /// </summary>
        const int _cellSize = 180;
        const int _textHeight = 16;

        CrystalImageGridModel _gridModel = null;
        CrystalHeaderStyle _headerStyle = new CrystalHeaderStyle();
        CrystalImageItem _focusedImage = null;
        float _zoomFactor = 1.0f;
        /// <summary>
        /// Recomputed by RefreshView; Up and Down move by this many positions.
        /// </summary>
        int _columns = 1;
        /// <summary>
        /// Indexed like the model. Images in collapsed groups keep an empty rectangle, which
        /// Contains never matches, so clicks never hit them.
        /// </summary>
        Rectangle[] _bounds = new Rectangle[0];
        /// <summary>
        /// Model indices of laid-out images in grid order; keyboard focus moves by position in this
        /// list.
        /// </summary>
        List<int> _visibleImages = new List<int>();
        ToolTip _toolTip = new ToolTip();
        StringFormat _captionFormat = new StringFormat();

        public event EventHandler CrystalImageClicked;

        public CrystalImageGridView()
        {
            // Selectable lets the grid take focus, so it receives the arrow keys.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
            AutoScroll = true;
            BackColor = SystemColors.Window;
            _captionFormat.Alignment = StringAlignment.Center;
            // Captions are centred and cut with an ellipsis when too long for the cell.
            _captionFormat.Trimming = StringTrimming.EllipsisCharacter;
        }

        public CrystalImageGridModel GridModel {
            get { return _gridModel; }
            set {
                _gridModel = value;
                RefreshView();
            }
        }

        public float ZoomFactor {
            get { return _zoomFactor; }
            set {
                _zoomFactor = value;
                RefreshView();
            }
        }

        public CrystalImageItem FocusedImage {
            get { return _focusedImage; }
        }

        /// <summary>
        /// Lays the model out again: a header row for each group, then its images in rows of cells
        /// unless the group is collapsed.
        /// </summary>
        public void RefreshView()
        {
            int count = _gridModel == null ? 0 : _gridModel.Count;
            int cell = (int)(_cellSize * _zoomFactor);
            // For a 750-pixel-wide view at zoom 1, cell is 180 and columns is 4. A view narrower
            // than one cell still gets one column.
            _columns = Math.Max(1, ClientSize.Width / cell);
            _bounds = new Rectangle[count];
            _visibleImages.Clear();

            int y = 0;
            int column = 0;
            bool collapsed = false;
            for (int i = 0; i < count; i++)
            {
                CrystalGroupItem group = _gridModel[i] as CrystalGroupItem;
                if (group != null)
                {
                    // A partly filled row is closed before a header, so every group starts on a
                    // new row.
                    if (column > 0)
                        y += cell + _textHeight;
                    column = 0;
                    // A header spans the full client width.
                    _bounds[i] = new Rectangle(0, y, ClientSize.Width, _headerStyle.HeaderSize.Height);
                    y += _headerStyle.HeaderSize.Height;
                    // The collapsed state applies to every image until the next header.
                    collapsed = group.Collapsed;
                    continue;
                }
                // Hidden images keep empty bounds and stay out of _visibleImages.
                if (collapsed)
                    continue;

                // With 180-pixel cells, column 2 starts at x = 360, and the cell is 196 tall
                // including its caption.
                _bounds[i] = new Rectangle(column * cell, y, cell, cell + _textHeight);
                _visibleImages.Add(i);
                if (++column == _columns) {
                    column = 0;
                    y += cell + _textHeight;
                }
            }
            // Closes the last partial row so the scroll height covers it.
            if (column > 0)
                y += cell + _textHeight;

            // A width of 0 means only vertical scrolling.
            AutoScrollMinSize = new Size(0, y);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshView();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            for (int i = 0; i < _bounds.Length; i++)
            {
                Rectangle rect = _bounds[i];
                // Bounds are stored unscrolled; adding the zero-or-negative scroll position moves
                // them into client coordinates.
                rect.Offset(AutoScrollPosition);
                // Only cells inside the invalidated area are drawn.
                if (!rect.IntersectsWith(e.ClipRectangle))
                    continue;

                CrystalImageItem item = _gridModel[i];
                CrystalGroupItem group = item as CrystalGroupItem;
                if (group != null)
                {
                    Image headerImage = group.Collapsed ? _headerStyle.CollapsedImage : _headerStyle.ExpandedImage;
                    if (headerImage != null)
                        g.DrawImage(headerImage, rect.X, rect.Y, _headerStyle.HeaderSize.Width, _headerStyle.HeaderSize.Height);
                    // The folder name is drawn to the right of the header image, inset 4 pixels.
                    g.DrawString(Path.GetFileName(group.ImageLocation), Font, SystemBrushes.WindowText, rect.X + _headerStyle.HeaderSize.Width + 4, rect.Y + 4);
                    g.DrawLine(SystemPens.ControlDark, rect.X, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                    continue;
                }

                if (item.Selected)
                    g.FillRectangle(SystemBrushes.Highlight, rect);
                // A 4-pixel margin with the caption strip left out: a 180×196 cell gives a 172×172
                // image area.
                Rectangle imageArea = new Rectangle(rect.X + 4, rect.Y + 4, rect.Width - 8, rect.Height - _textHeight - 8);
                // Images whose thumbnail could not be made get a red cross.
                if (item.ImageCorrupted)
                {
                    g.DrawLine(Pens.Red, imageArea.Left, imageArea.Top, imageArea.Right, imageArea.Bottom);
                    g.DrawLine(Pens.Red, imageArea.Left, imageArea.Bottom, imageArea.Right, imageArea.Top);
                }
                else if (item.ThumbnailImage != null)
                {
                    // The thumbnail is refitted to the cell on each paint, so zooming resizes it
                    // without making a new thumbnail.
                    g.DrawImage(item.ThumbnailImage, CrystalTools.FitRectangle(item.ThumbnailImage.Size, imageArea));
                }
                g.DrawString(item.DisplayName, Font, item.Selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText,
                             new RectangleF(rect.X, rect.Bottom - _textHeight, rect.Width, _textHeight), _captionFormat);
            }
        }

        private int HitTest(Point location)
        {
            // Converts a client point to content coordinates, the reverse of the offset in
            // OnPaint. The first rectangle that contains it wins.
            location.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            for (int i = 0; i < _bounds.Length; i++)
            {
                if (_bounds[i].Contains(location))
                    return i;
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int index = HitTest(e.Location);
            if (index < 0)
                return;

            CrystalGroupItem group = _gridModel[index] as CrystalGroupItem;
            if (group == null)
                SelectImage(_gridModel[index]);
            else if (e.X - AutoScrollPosition.X < _bounds[index].X + _headerStyle.HeaderSize.Width)
            {
                group.Collapsed = !group.Collapsed;
                // Collapsing changes both the rows and _visibleImages, so the whole layout is
                // redone.
                RefreshView();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = HitTest(e.Location);
            string text = String.Empty;
            if (index > -1 && !(_gridModel[index] is CrystalGroupItem))
                text = _gridModel[index].ToolTipText;
            // The tooltip is set only when the text changes, since mouse moves arrive constantly.
            // Headers and gaps give an empty tooltip.
            if (text != _toolTip.GetToolTip(this))
                _toolTip.SetToolTip(this, text);
        }

        public void SelectImage(CrystalImageItem imageItem)
        {
            // Single selection: every item is cleared before the new one is marked.
            foreach (CrystalImageItem item in _gridModel)
                item.Selected = false;
            imageItem.Selected = true;
            _focusedImage = imageItem;
            ScrollToImage(imageItem);
            Invalidate();

            // Raised for every selection, whether from a click, a key, or a collector's
            // SelectImage.
            if (CrystalImageClicked != null)
                CrystalImageClicked(this, new CrystalImageSelectEventArgs(imageItem));
        }

        private void ScrollToImage(CrystalImageItem imageItem)
        {
            // IndexOf is a linear search, and the item must be in the model as laid out by the
            // last RefreshView. The setter takes positive coordinates while the getter returns
            // negatives, hence the negation.
            Rectangle rect = _bounds[_gridModel.IndexOf(imageItem)];
            int top = -AutoScrollPosition.Y;
            // Scrolls only when the cell lies outside the view. With a 500-pixel view at the top
            // and a cell bottom at 600, the view scrolls to 100.
            if (rect.Y < top)
                AutoScrollPosition = new Point(0, rect.Y);
            else if (rect.Bottom > top + ClientSize.Height)
                AutoScrollPosition = new Point(0, rect.Bottom - ClientSize.Height);
        }

        public void CenterCrystalImage(CrystalImageItem imageItem)
        {
            Rectangle rect = _bounds[_gridModel.IndexOf(imageItem)];
            // Centres the cell vertically, never above 0: a cell at y 1000, 196 tall, in a
            // 500-pixel view scrolls to 1000 + 98 − 250 = 848.
            AutoScrollPosition = new Point(0, Math.Max(0, rect.Y + rect.Height / 2 - ClientSize.Height / 2));
        }

        private int FocusPosition()
        {
            if (_focusedImage == null)
                return -1;

            // Returns -1 when nothing is focused or the focused image is hidden in a collapsed
            // group.
            return _visibleImages.IndexOf(_gridModel.IndexOf(_focusedImage));
        }

        /// <summary>
        /// Moves the focus to the laid-out image at that position, kept within the first and the last.
        /// </summary>
        private void MoveFocus(int position, bool select, bool scroll)
        {
            if (_visibleImages.Count == 0)
                return;

            // Clamped to the first and last image. With nothing focused, Right gives 0 and Left
            // gives -2, which becomes 0, so both land on the first image.
            position = Math.Max(0, Math.Min(position, _visibleImages.Count - 1));
            CrystalImageItem item = _gridModel[_visibleImages[position]];
            if (select)
            {
                // Selecting goes through SelectImage, which scrolls and raises the event.
                // Otherwise only the focus moves and Selected flags stay as they are.
                SelectImage(item);
                return;
            }

            _focusedImage = item;
            if (scroll)
                ScrollToImage(item);
            Invalidate();
        }

        public void MoveToFirstImage(bool select, bool scroll)
        {
            MoveFocus(0, select, scroll);
        }

        public void MoveToLastImage(bool select, bool scroll)
        {
            MoveFocus(_visibleImages.Count - 1, select, scroll);
        }

        public void MoveToLeftImage(bool select, bool scroll)
        {
            MoveFocus(FocusPosition() - 1, select, scroll);
        }

        public void MoveToRightImage(bool select, bool scroll)
        {
            MoveFocus(FocusPosition() + 1, select, scroll);
        }

        /// <summary>
        /// Returns false for other keys so the caller can pass them on. With nothing focused the
        /// position starts at -1, so with 4 columns Down lands on the fourth image.
        /// </summary>
        public bool ProcessKeystroke(ref Message msg, Keys keyData)
        {
            int position = FocusPosition();
            switch (keyData)
            {
                case Keys.Left: position--; break;
                case Keys.Right: position++; break;
                case Keys.Up: position -= _columns; break;
                case Keys.Down: position += _columns; break;
                case Keys.Home: position = 0; break;
                case Keys.End: position = _visibleImages.Count - 1; break;
                default: return false;
            }
            // Every handled key selects, so each one also raises CrystalImageClicked.
            MoveFocus(position, true, true);
            return true;
        }

        /// <summary>
        /// Arrow keys are handled here, before the form's dialog-key navigation could move focus
        /// away.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (ProcessKeystroke(ref msg, keyData))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
