/*
 * Adds three things to the image box. While a slide show runs, any command key or click stops it
 * and the key is consumed; otherwise the six navigation keys are passed on as KeystrokeNavigation
 * and consumed. The slide show ticks every 2 seconds to the next non-header item of a collector's
 * model, loading its full image and releasing the previous slide's. The pan tracker window exists
 * only after SetupTrackerWindow, and it is shown only while it is allowed through
 * ShowTrackerWindow, ShowPanOnZoom is on, and the last zoom change reported an overflowing image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// The image box the controller drives: it forwards navigation keys, runs the slide show and
    /// shows the pan tracker window while a zoomed image overflows the view.
    /// </summary>
    public class CrystalPictureShow : CrystalImageBox
    {
        const int _slideShowInterval = 2000;

        CrystalImageDisplayInfo _imageInfo = null;
        ToolTip _toolTip = new ToolTip();
        CrystalTrackerForm _trackerForm = null;
        bool _trackerAllowed = false;
        bool _showPanOnZoom = false;
        /// <summary>
        /// Updated on each zoom change from the event's overflow flag.
        /// </summary>
        bool _magnified = false;
        Timer _slideShowTimer = new Timer();
        CrystalCollector _slideShowCollector = null;
        CrystalImageItem _slideShowItem = null;
        /// <summary>
        /// Model index of the current slide; the next tick searches from one past it.
        /// </summary>
        int _slideShowIndex = -1;

        public event EventHandler KeystrokeNavigation;

        public CrystalPictureShow()
        {
            _slideShowTimer.Interval = _slideShowInterval;
            _slideShowTimer.Tick += new EventHandler(slideShowTimer_Tick);
        }

        public string ToolTipText {
            get { return _toolTip.GetToolTip(this); }
            set { _toolTip.SetToolTip(this, value); }
        }

        public bool ShowPanOnZoom {
            get { return _showPanOnZoom; }
            set {
                _showPanOnZoom = value;
                UpdateTrackerWindow();
            }
        }

        public void SetImageInfo(CrystalImageDisplayInfo imageInfo)
        {
            _imageInfo = imageInfo;
            // Setting Image triggers UpdateZoom and so OnZoomChanged, which writes into
            // _imageInfo. It is therefore assigned first.
            Image = imageInfo.DisplayImage;
        }

        protected override void OnZoomChanged(CrystalZoomEventArgs e)
        {
            if (_imageInfo != null)
            {
                // Keeps the display info in step with where and at what scale the image is drawn.
                _imageInfo.imageRect = ImageRectangle;
                _imageInfo.zoomScale = e.CurrentZoomScale;
            }
            _magnified = e.ZoomMagnify;
            UpdateTrackerWindow();
            // The base raises ZoomChanged after the tracker has been updated.
            base.OnZoomChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While the slide show runs, any command key, arrows included, only stops it and is
            // consumed.
            if (_slideShowTimer.Enabled)
            {
                _slideShowTimer.Stop();
                return true;
            }

            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                    if (KeystrokeNavigation != null)
                        KeystrokeNavigation(this, new CrystalKeystrokeEventArgs(msg, keyData));
                    // Consumed even when no handler is attached.
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            // A click also stops the slide show.
            _slideShowTimer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // However the view was scrolled, the tracker's rectangle follows it.
            if (_trackerForm != null && _trackerForm.Visible)
                _trackerForm.Tracker.Invalidate();
        }

        public void StartSlideShow(CrystalCollector collector, int startIndex)
        {
            _slideShowCollector = collector;
            // The first slide appears at once; the timer then advances every 2 seconds.
            ShowSlide(startIndex);
            _slideShowTimer.Start();
        }

        private void slideShowTimer_Tick(object sender, EventArgs e)
        {
            ShowSlide(_slideShowIndex + 1);
        }

        private void ShowSlide(int index)
        {
            // Headers are skipped: in [header, a, header, b], the tick after a at index 1 searches
            // from 2 and finds b at 3. Past the last image it gets -1, the timer stops and the
            // last slide stays shown.
            _slideShowIndex = _slideShowCollector.GridModel.NextNonHeaderIndex(index);
            if (_slideShowIndex < 0)
            {
                _slideShowTimer.Stop();
                return;
            }

            CrystalImageItem item = _slideShowCollector.GridModel[_slideShowIndex];
            // On a failed load the index has already moved on, so the next tick skips past this
            // item while the previous slide stays shown.
            if (!_slideShowCollector.LoadImage(ref item))
                return;

            SetImageInfo(new CrystalImageDisplayInfo(item.FullImage, item.ImageName));
            // The previous slide's full image is released only after the new one is displayed, so
            // the box never draws a disposed image.
            if (_slideShowItem != null && _slideShowItem != item)
                _slideShowItem.FullImage = null;
            _slideShowItem = item;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tracker is a separate owned form, so it is disposed along with this control.
                _slideShowTimer.Dispose();
                if (_trackerForm != null)
                    _trackerForm.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SetupTrackerWindow()
        {
            _trackerForm = new CrystalTrackerForm();
            // FindForm returns null until the control sits on a form, so this must run after the
            // control is parented.
            _trackerForm.Owner = FindForm();
            _trackerForm.Tracker.PictureShow = this;
            _trackerForm.StopPictureTracking += new EventHandler(trackerForm_StopPictureTracking);
        }

        private void trackerForm_StopPictureTracking(object sender, EventArgs e)
        {
            // Ending tracking turns ShowPanOnZoom off, and its setter hides the window.
            ShowPanOnZoom = false;
        }

        public void ShowTrackerWindow(bool show)
        {
            _trackerAllowed = show;
            UpdateTrackerWindow();
        }

        private void UpdateTrackerWindow()
        {
            if (_trackerForm == null)
                return;

            // All three must hold for the tracker to be shown.
            if (!_trackerAllowed || !_showPanOnZoom || !_magnified)
            {
                _trackerForm.Hide();
                return;
            }

            if (!_trackerForm.Visible)
            {
                // Placed at this control's top-right corner in screen coordinates, only when it
                // becomes visible, so a window the user moved stays put while it is shown.
                _trackerForm.Location = PointToScreen(new Point(ClientSize.Width - _trackerForm.Width, 0));
                _trackerForm.Show();
            }
            // Repaints the tracker for the new zoom or scroll position.
            _trackerForm.Tracker.Invalidate();
        }
    }
}
