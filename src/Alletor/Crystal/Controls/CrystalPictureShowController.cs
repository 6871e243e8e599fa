/*
 * Coordinates a thumbnail grid, a main picture viewer and their host form. InitController wires
 * the three together, and InitCollector loads the images at a source path into the grid through a
 * collector. A thumbnail click then flows into DisplayImage, which loads the full image, updates
 * the viewer on the form's UI thread and notifies CrystalImageDisplayed subscribers. The zoom
 * track bar, zoom combo box and viewer are kept in step by indexing two parallel arrays, and
 * change handlers are detached while values are set in code. Many methods do nothing until
 * IsControllerInitialized sees both the viewer and the grid.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using CrystalToolkit;

namespace Alletor.Crystal.Controls {
    public class CrystalPictureShowController
    {
        /// <summary>
        /// Zoom levels for the main viewer. Index i matches entry i of _zoomFactorStringItems, and
        /// the track bar value is used directly as that index, so 5 means 1.00f and "100%".
        /// </summary>
        float[] _zoomFactorFloatItems = new float[] { 0.25f, 0.33f, 0.50f, 0.66f, 0.80f, 1.00f, 1.25f, 1.50f, 2.00f, 2.50f, 3.00f };
        /// <summary>
        /// Has one more entry than the float array: the last item, "Fit", has no float and switches
        /// the viewer to ratio stretch instead of a fixed zoom.
        /// </summary>
        string[] _zoomFactorStringItems = new string[] { "25%", "33%", "50%", "66%", "80%", "100%", "125%", "150%", "200%", "250%", "300%", "Fit" };
        /// <summary>
        /// Thumbnail zoom levels indexed by the thumb track bar, whose range InitThumbTrackBar sets
        /// to 0 through 5 to match these six entries.
        /// </summary>
        float[] _thumbZoomFactorFloatItems = new float[] { 0.3f, 0.45f, 0.6f, 0.75f, 0.9f, 1.0f };
        /// <summary>
        /// Index into _thumbZoomFactorFloatItems: 2 gives 0.6f in thumbnail view, and
        /// _defaultThumbSplitZoom of 1 gives 0.45f in other view modes.
        /// </summary>
        int _defaultThumbZoom = 2;
        int _defaultThumbSplitZoom = 1;
        /// <summary>
        /// The last thumb track bar index the user chose; it is restored when the view returns to
        /// ThumbView.
        /// </summary>
        int _cachedThumbZoom;

        CrystalImageItem _currentImage = null;
        CrystalImageGridView _imageGridView = null;
        CrystalPictureShow _viewerMain = null;
        CrystalToolStripTrackBar _zoomToolStripTrackBar = null;
        CrystalToolStripTrackBar _thumbZoomToolStripTrackBar = null;
        ToolStrip _thumbToolStrip = null;
        Form _imageForm = null;
        ToolStripComboBox _zoomComboBox = null;
        CrystalViewMode _currentViewMode = CrystalViewMode.ThumbView;
        ToolStripButton _leftButton = null;
        ToolStripButton _rightButton = null;
        CrystalCollector _collector;
        string _mainAppCaption = String.Empty;
        /// <summary>
        /// Starts true so StopThumbnailer has nothing to stop before a collector has begun.
        /// InitCollector clears it, and the collector's ThumbnailComplete event sets it again.
        /// </summary>
        bool _thumbnailComplete = true;

        public event EventHandler CrystalImageDisplayed;

        public CrystalCollector Collector {
            get { return _collector; }
            set { _collector = value; }
        }

        public CrystalImageItem CurrentImage {
            get { return _currentImage; }
            set { _currentImage = value; }
        }

        public CrystalImageGridView ImageGridView {
            get { return _imageGridView; }
            set { _imageGridView = value; }
        }

        public CrystalPictureShow PictureShow {
            get { return _viewerMain; }
            set { _viewerMain = value; }
        }

        public string MainAppCaption {
            get { return _mainAppCaption; }
            set { _mainAppCaption = value; }
        }

        public CrystalToolStripTrackBar ZoomTrackBar {
            get { return _zoomToolStripTrackBar; }
            set { _zoomToolStripTrackBar = value; }
        }

        public ToolStripComboBox ZoomComboBox {
            get { return _zoomComboBox; }
            set { _zoomComboBox = value; }
        }

        public float[] ZoomFactorFloatItems {
            get { return _zoomFactorFloatItems; }
            set { _zoomFactorFloatItems = value; }
        }

        public string[] ZoomFactorStringItems {
            get { return _zoomFactorStringItems; }
            set { _zoomFactorStringItems = value; }
        }

        /// <summary>
        /// Setting the mode also shows or hides the pan tracker and the thumbnail zoom toolbar.
        /// FullScreenMode writes the field directly and skips both.
        /// </summary>
        public CrystalViewMode CurrentViewMode {
            get { return _currentViewMode; }
            set { 
                _currentViewMode = value;
                ShowTrackerForViewMode();
                ShowThumbZoomForViewMode();
            }
        }

        public Form ImageForm {
            get { return _imageForm; }
            set { _imageForm = value; }
        }

        private void _imageGridView_CrystalImageClicked(object sender, EventArgs e)
        {
            CrystalImageSelectEventArgs args = (CrystalImageSelectEventArgs)e;
            DisplayImage(args.selectedImage);
        }

        /// <summary>
        /// Keys pressed in the viewer are forwarded to the grid view, so the thumbnail selection
        /// can be moved while the viewer has focus.
        /// </summary>
        private void viewerMain_KeystrokeNavigation(object sender, EventArgs e)
        {
            CrystalKeystrokeEventArgs args = (CrystalKeystrokeEventArgs)e;
            _imageGridView.ProcessKeystroke(ref args.msg, args.keyData);
        }

        /// <summary>
        /// After a resize, SetScale re-reads the viewer's zoom factor and updates the track bar and
        /// combo text.
        /// </summary>
        private void _imageForm_SizeChanged(object sender, EventArgs e)
        {
            SetScale();
        }

        private void _imageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseController();
        }

        private void _rightButton_Click(object sender, EventArgs e)
        {
            MoveToRightImage();
        }

        private void _leftButton_Click(object sender, EventArgs e)
        {
            MoveToLeftImage();
        }

        /// <summary>
        /// The buttons may be left unset, because EnableBackButton and EnableForwardButton skip a
        /// null button.
        /// </summary>
        public void InitNavButtons(ToolStripButton leftButton, ToolStripButton rightButton)
        {
            _leftButton = leftButton;
            _leftButton.Click += new EventHandler(_leftButton_Click);
            _rightButton = rightButton;
            _rightButton.Click += new EventHandler(_rightButton_Click);
        }

        /// <summary>
        /// The combo selection handler is attached here. The track bar's scroll handler, however,
        /// is attached only once SetTrackBarValue gets past its initialization check, so calling
        /// this before InitController leaves the track bar unwired until a later SetScale.
        /// </summary>
        public void InitZoomControls(CrystalToolStripTrackBar crystalTrackBar, ToolStripComboBox zoomComboBox)
        {
            _zoomToolStripTrackBar = crystalTrackBar;
            _zoomComboBox = zoomComboBox;
            InitScaleCombo();
            InitTrackBar();
        }

        /// <summary>
        /// These controls are optional, because ShowThumbZoomForViewMode does nothing while
        /// _thumbToolStrip is null.
        /// </summary>
        public void InitThumbZoomControls(CrystalToolStripTrackBar thumbTrackBar, ToolStrip thumbToolStrip)
        {
            _thumbZoomToolStripTrackBar = thumbTrackBar;
            _thumbToolStrip = thumbToolStrip;
            InitThumbTrackBar();
        }        
        
        /// <summary>
        /// Needs the viewer, grid view and form to be assigned first. Each call adds another
        /// subscription to every event.
        /// </summary>
        protected void InitEventHandlers()
        {
            _viewerMain.KeystrokeNavigation += new EventHandler(viewerMain_KeystrokeNavigation);
            _imageGridView.CrystalImageClicked += new EventHandler(_imageGridView_CrystalImageClicked);
            _imageForm.SizeChanged += new EventHandler(_imageForm_SizeChanged);
            _imageForm.FormClosing += new FormClosingEventHandler(_imageForm_FormClosing);
        }

        /// <summary>
        /// The fields must be assigned before SetFitImage, whose initialization check needs the
        /// viewer and the grid, and before InitEventHandlers dereferences them.
        /// </summary>
        public virtual void InitController(CrystalImageGridView imageGridView, CrystalPictureShow pictureShowViewer, Form imageForm)        
        {
            _cachedThumbZoom = _defaultThumbZoom;
            _imageGridView = imageGridView;
            _viewerMain = pictureShowViewer;
            _imageForm = imageForm;
            SetFitImage();
            InitEventHandlers();
            _imageGridView.Focus();
        }

        public virtual CrystalCollector CreateCollector(string sourcePath) 
        {
            return CrystalCollectorFactory.DefaultFactory.CreateCollector(sourcePath);
        }

        public virtual bool InitCollector(string sourcePath) 
        {
            // The viewer is cleared first so it no longer shows an image from the collector that
            // is about to be disposed.
            SetNullImage();

            if (_collector != null) {
                // The old collector is unsubscribed before it is stopped and disposed, so its
                // completion event can no longer change _thumbnailComplete for the new collector.
                _collector.ThumbnailComplete -= new EventHandler(_collector_ThumbnailComplete);
                StopThumbnailer();
                _collector.Dispose();
            }

            _collector = CreateCollector(sourcePath);
            _collector.SetupView(_imageGridView);
            // The flag is cleared before subscribing and before CollectImages, so a completion
            // raised during collection is recorded. The method returns whatever CollectImages
            // reports.
            _thumbnailComplete = false;
            _collector.ThumbnailComplete += new EventHandler(_collector_ThumbnailComplete);
            return _collector.CollectImages();
        }

        public virtual bool InitCollector(string sourcePath, int initialImageIndex)
        {
            // The initial image is selected only when collection succeeded, and header entries are
            // skipped.
            if (InitCollector(sourcePath)) {
                InitInitialImage(initialImageIndex, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Virtual hook run from the collector's ThumbnailComplete event. An override that does not
        /// call the base leaves the flag false, so StopThumbnailer would still call StopCollection.
        /// </summary>
        protected virtual void ThumbnailingComplete() 
        {
            _thumbnailComplete = true;
        }

        private void _collector_ThumbnailComplete(object sender, EventArgs e)
        {
            ThumbnailingComplete();
        }

        protected virtual void CloseController() 
        {
            if (Collector != null)
            {
                Collector.Dispose();
            }
        }

        /// <summary>
        /// Stops only an unfinished thumbnail run and marks it complete, so repeated calls do
        /// nothing further.
        /// </summary>
        public void StopThumbnailer() 
        {
            if (!IsControllerInitialized())
                return;

            if (_collector != null && !_thumbnailComplete)
            {
                _collector.StopCollection();
                _thumbnailComplete = true;
            }
        }

        private delegate void InitInitialImageDelegate(int index); 

        public void InitInitialImage(int index, bool ignoreGroupHeader)
        {
            // Control.Invoke runs the selection on the form's UI thread and blocks the caller
            // until it has finished; the form's handle must already exist.
            _imageForm.Invoke(new MethodInvoker(delegate { InitInitialImageImp(index, ignoreGroupHeader); }));
        }

        protected virtual void InitInitialImageImp(int index, bool ignoreGroupHeader)
        {
            if (!IsControllerInitialized())
                return;

            if (ignoreGroupHeader)
                index = _collector.GridModel.NextNonHeaderIndex(index);

            // A negative index, whether passed in or returned by NextNonHeaderIndex, leaves the
            // selection unchanged. Otherwise the item is selected through the grid view rather
            // than by calling DisplayImage.
            if (index > -1)
            {
                CrystalImageItem item = _collector.GridModel[index];
                _imageGridView.SelectImage(item);
            }
        }

        /// <summary>
        /// Builds single-selection arguments whose start and end index are both the current image's
        /// grid index, or -1 when no image is shown.
        /// </summary>
        protected virtual void UpdateDisplaySubscribers()
        {
            if (CrystalImageDisplayed != null)
            {
                CrystalImageSelectEventArgs args = new CrystalImageSelectEventArgs(CurrentImage);
                args.MultiSelect = false;
                int i = GetSelectedItemIndex();
                args.StartIndex = i;
                args.EndIndex = i;

                // hack to marshall thread to UI thread
                if (CrystalImageDisplayed.Target is Control)
                {
                    // Delegate.Target of a multicast event is the target of its last handler. When
                    // that handler is a Control, the whole event is invoked through it, so every
                    // handler runs on that control's thread while the caller waits.
                    Control c = CrystalImageDisplayed.Target as Control;
                    c.Invoke(CrystalImageDisplayed, new object[] { this, args} );
                }
                else
                {
                    // Otherwise the handlers run synchronously on the calling thread.
                    CrystalImageDisplayed(this, args);
                }
            }
        }

        public virtual void CenterImage(CrystalImageItem imageItem)
        {
            if (!IsControllerInitialized())
                return;

            if (imageItem == null)
                return;

            ImageGridView.CenterCrystalImage(imageItem);
        }

        public virtual void CenterCurrentImage()
        {
            if (!IsControllerInitialized())
                return;

            CenterImage(CurrentImage);
        }

        /// <summary>
        /// Returns true only when a new image was loaded and shown. A null or unselected item
        /// clears the viewer, notifies subscribers and returns false. A corrupted item shows an
        /// error box and keeps the current image. The item already shown, or one the collector
        /// fails to load, returns false with nothing changed.
        /// </summary>
        public virtual bool DisplayImage(CrystalImageItem imageItem) 
        {
            if (!IsControllerInitialized())
                return false;

            if (imageItem == null || !imageItem.Selected)
            {
                SetNullImage();
                UpdateDisplaySubscribers();
                return false;
            }
            else if (imageItem.ImageCorrupted)
            {
                string message = String.Format(StringResources.CORRUPT_IMAGE_SELECTED, imageItem.DisplayName);
                MessageBox.Show(message, StringResources.CORRUPT_IMAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else if (imageItem != CurrentImage && _collector.LoadImage(ref imageItem))
            {
                //old image needs to release so more room for new image is available
                //garbage collection doesn't seem to keep up with 60MB image memory, 
                //so clean up old images like this.
                if (CurrentImage != null)  
                    CurrentImage.FullImage = null;  

                // LoadImage takes the item by ref, so imageItem may now be a different instance
                // from the one passed in; that instance becomes the current image.
                CurrentImage = imageItem;
                // The display info is built on the calling thread. The viewer, caption and zoom
                // control changes below run on the form's thread through Invoke.
                CrystalImageDisplayInfo imageInfo = new CrystalImageDisplayInfo(imageItem.FullImage, imageItem.ImageName);
                _imageForm.Invoke(new MethodInvoker(delegate
                {
                    _viewerMain.SetImageInfo(imageInfo);
                    _viewerMain.ToolTipText = imageItem.ToolTipText;
                    SetScale();
                    // The caption becomes "<MainAppCaption> - <image name>" only when a main
                    // caption was set; otherwise the form title is left as it is.
                    if (!String.IsNullOrEmpty(MainAppCaption))
                    {
                        _imageForm.Text = MainAppCaption;
                        _imageForm.Text += " - ";
                        _imageForm.Text += imageItem.ImageName;
                    }
                    // The zoom controls start disabled in InitScaleCombo and InitTrackBar and are
                    // enabled once an image is shown.
                    _zoomComboBox.Enabled = true;
                    _zoomToolStripTrackBar.Enabled = true;
                    EnableNavButtons();
                }));
                // Subscribers are notified after Invoke returns, so the viewer already shows the
                // new image.
                UpdateDisplaySubscribers();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The folder picker starts at the current collector's ImageLocation, so a collector must
        /// already exist. OK replaces that collector through InitCollector, while Cancel keeps it.
        /// </summary>
        public void OpenImageFolder()
        {
            if (!IsControllerInitialized())
                return;

            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.SelectedPath = _collector.ImageLocation;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                InitCollector(dialog.SelectedPath);
            }
        }

        /// <summary>
        /// Returns -1 when no image is current or there is no grid model; otherwise it returns the
        /// model's index for the current item.
        /// </summary>
        public int GetSelectedItemIndex() 
        {
            if (_currentImage == null)
                return -1;

            if (_collector != null && _collector.GridModel != null) {
                return _collector.GridModel.GetImageIndex(_currentImage);
            }

            return -1;
        }

        public bool CanStartSlideShow()
        {
            if (!IsControllerInitialized())
                return false;

            if (_collector == null || _collector.GridModel == null)
                return false;

            if (_collector.GridModel.Count < 1)
                return false;

            return true;
        }

        /// <summary>
        /// Setting CurrentViewMode through the property hides both the pan tracker and the
        /// thumbnail zoom toolbar for slide show mode.
        /// </summary>
        public bool StartSlideShow(int startIndex) 
        {
            if (!CanStartSlideShow())
                return false; 

            _viewerMain.StartSlideShow(_collector, startIndex);
            _viewerMain.Focus();
            CurrentViewMode = CrystalViewMode.SlideShowMode;
            return true;
        }

        /// <summary>
        /// Unlike the CurrentViewMode setter, this leaves the tracker and the thumbnail toolbar as
        /// they are, then returns the viewer to fit mode.
        /// </summary>
        public virtual void FullScreenMode()
        {
            _currentViewMode = CrystalViewMode.FullScreenView;
            SetFitImage();
        }

        public bool IsControllerInitialized() 
        {
            return ( _viewerMain != null && _imageGridView != null);
        }

        public bool IsCollectorEmpty()
        {
            if (Collector == null || Collector.GridModel == null)
                return true;

            return (Collector.GridModel.Count < 1);
        }
        
        public void SelectImage(CrystalImageItem imageItem)
        {
            if (imageItem != null) {
                _imageGridView.SelectImage(imageItem);
            }
        }

        /// <summary>
        /// Clears both the viewer and the current item on the form's UI thread. Because
        /// _currentImage becomes null, a later DisplayImage of the same item is treated as new and
        /// reloaded.
        /// </summary>
        public void SetNullImage() 
        {
            _imageForm.Invoke(new MethodInvoker(delegate { 
                _viewerMain.Image = null;
                _currentImage = null;
            }));
        }

        private void EnableBackButton(bool stateValue)
        {
            if (_leftButton != null)
                _leftButton.Enabled = stateValue;
        }

        private void EnableForwardButton(bool stateValue)
        {
            if (_rightButton != null)
                _rightButton.Enabled = stateValue;
        }

        /// <summary>
        /// Example with 5 items: index 0 disables Back and enables Forward, index 4 does the
        /// reverse, and index 2 enables both. With no current image the buttons keep their state.
        /// Collector must be set, because its GridModel is read directly.
        /// </summary>
        private void EnableNavButtons()
        {
            if (!IsControllerInitialized())
                return;

            int itemCount = Collector.GridModel.Count;
            if (itemCount == 0) {
                EnableBackButton(false);
                EnableForwardButton(false);
            }
            else {
                int selectedIndex = GetSelectedItemIndex();
                if (selectedIndex > -1) {
                    EnableBackButton(!(selectedIndex == 0));
                    EnableForwardButton(!(selectedIndex == itemCount-1));
                }
            }
        }

        /// <summary>
        /// The grid's focus is moved and the focused item is copied into _currentImage directly,
        /// without DisplayImage or any subscriber notification.
        /// </summary>
        public void MoveToFirstImage()
        {
            _imageGridView.MoveToFirstImage(true, true);
            _currentImage = _imageGridView.FocusedImage;
        }

        public void MoveToLastImage()
        {
            _imageGridView.MoveToLastImage(true, true);
            _currentImage = _imageGridView.FocusedImage;
        }

        public void MoveToLeftImage()
        {
            // Left and right moves are ignored until an image is current.
            if (_currentImage == null)
                return;

            _imageGridView.MoveToLeftImage(true, true);
            _currentImage = _imageGridView.FocusedImage;
        }

        public void MoveToRightImage()
        {
            if (_currentImage == null)
                return;

            _imageGridView.MoveToRightImage(true, true);
            _currentImage = _imageGridView.FocusedImage;
        }

        /// <summary>
        /// Re-collects the images, then tries to reselect the previous image by name and falls back
        /// to its former index. With no current image it tries an empty name and then index 0.
        /// </summary>
        public void Refresh() 
        {
            if (Collector != null)
            {
                int selectedIndex = 0;
                string selectedImageName = String.Empty;
                if (CurrentImage != null)
                {
                    selectedIndex = GetSelectedItemIndex();
                    selectedImageName = CurrentImage.ImageName;
                }

                Collector.CollectImages();
                if (!Collector.SelectImage(selectedImageName))
                    Collector.SelectImage(selectedIndex);
            }
        }

        public void SetZoomImage(float newZoom)
        {
            if (!IsControllerInitialized())
                return;

            // Scrollable mode leaves fit mode, so IsFitImage becomes false and SetScale writes a
            // percentage into the combo.
            _viewerMain.ImageSizeMode = SizeMode.Scrollable;
            _viewerMain.ZoomFactor = newZoom;
        }

        public void SetThumbZoomImage(float newZoom)
        {
            if (!IsControllerInitialized())
                return;

            _imageGridView.ZoomFactor = newZoom;
        }

        public void SetFitImage()
        {
            if (!IsControllerInitialized())
                return;

            // Fit mode resets the zoom factor to 1.0 before switching to ratio stretch.
            _viewerMain.ZoomFactor = 1.0f;
            _viewerMain.ImageSizeMode = SizeMode.RatioStretch;
        }

        public bool IsFitImage()
        {
            return (_viewerMain.ImageSizeMode == SizeMode.RatioStretch);
        }

        /// <summary>
        /// The selection handler is detached while the text is set, so writing the text cannot
        /// re-enter zoomComboBox_SelectedIndexChanged. Removing a handler that is not attached does
        /// nothing, so the first call, from InitScaleCombo, is what attaches it.
        /// </summary>
        private void SetZoomComboText(string value) 
        {
            _zoomComboBox.SelectedIndexChanged -= new EventHandler(zoomComboBox_SelectedIndexChanged);
            _zoomComboBox.Text = value;
            _zoomComboBox.SelectedIndexChanged += new EventHandler(zoomComboBox_SelectedIndexChanged);
        }

        private void InitScaleCombo()
        {
            _zoomComboBox.Items.Clear();
            foreach (string si in _zoomFactorStringItems)
            {
                _zoomComboBox.Items.Add(si);
            }
            // Starts on the last string, "Fit", which matches the fit mode that InitController
            // sets.
            SetZoomComboText(_zoomFactorStringItems[_zoomFactorStringItems.Length - 1]);
            _zoomComboBox.Enabled = false;
        }

        protected void InitTrackBar()
        {
            // Index 5 is 1.00f, shown as "100%".
            SetTrackBarValue(5);
            _zoomToolStripTrackBar.Enabled = false;
            _zoomToolStripTrackBar.CrystalTrackBar.TransparentMode = false;
            _zoomToolStripTrackBar.CrystalTrackBar.Color1 = Color.LightBlue;
            _zoomToolStripTrackBar.CrystalTrackBar.Color2 = Color.DarkBlue;
        }

        protected void InitThumbTrackBar()
        {
            // Unlike the main zoom track bar, the thumbnail track bar is enabled from the start.
            _thumbZoomToolStripTrackBar.Enabled = true;
            _thumbZoomToolStripTrackBar.CrystalTrackBar.TransparentMode = false;
            _thumbZoomToolStripTrackBar.CrystalTrackBar.Color1 = Color.LightBlue;
            _thumbZoomToolStripTrackBar.CrystalTrackBar.Color2 = Color.DarkBlue;
            _thumbZoomToolStripTrackBar.CrystalTrackBar.Minimum = 0;
            _thumbZoomToolStripTrackBar.CrystalTrackBar.Maximum = 5;
            SetThumbTrackBarValue(_defaultThumbZoom);
        }

        private void scrollZoom_Scroll(object sender, EventArgs e)
        {
            // The same track bar value indexes both arrays, so it must stay within 0 to 10, the
            // range of the float array.
            float newZoom = _zoomFactorFloatItems[_zoomToolStripTrackBar.Value];
            SetZoomComboText(_zoomFactorStringItems[_zoomToolStripTrackBar.Value]);
            SetZoomImage(newZoom);
        }

        private void scrollThumbZoom_Scroll(object sender, EventArgs e)
        {
            float newZoom = _thumbZoomFactorFloatItems[_thumbZoomToolStripTrackBar.Value];
            SetThumbZoomImage(newZoom);
            // Remembers the user's choice so ShowThumbZoomForViewMode can restore it when
            // thumbnail view returns.
            _cachedThumbZoom = _thumbZoomToolStripTrackBar.Value;
        }

        private void zoomComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string scaleValue = _zoomComboBox.SelectedItem.ToString();
            if (scaleValue.Length < 1)
                return;

            // Choosing the last item, "Fit", switches to fit mode and resynchronises the track
            // bar. Any other item uses its combo index into the float array: for example, index 6
            // ("125%") gives 1.25f and moves the track bar to 6.
            if (scaleValue == _zoomFactorStringItems[_zoomFactorStringItems.Length-1])
            {
                SetFitImage();
                SetScale();
            }
            else
            {
                float newZoom = _zoomFactorFloatItems[_zoomComboBox.SelectedIndex];
                SetZoomImage(newZoom);
                SetTrackBarValue(_zoomComboBox.SelectedIndex);
            }            
        }

        /// <summary>
        /// The handler is detached so this change in code does not run scrollZoom_Scroll and feed
        /// back into the combo and viewer. Reattaching here is also how the handler is first wired
        /// up.
        /// </summary>
        private void SetTrackBarValue(int value)
        {
            if (!IsControllerInitialized())
                return;

            _zoomToolStripTrackBar.ValueChanged -= new EventHandler(scrollZoom_Scroll);
            _zoomToolStripTrackBar.Value = value;
            _zoomToolStripTrackBar.ValueChanged += new EventHandler(scrollZoom_Scroll);
        }

        /// <summary>
        /// Uses the same detach and reattach as SetTrackBarValue, then applies the zoom to the grid
        /// directly, because the suppressed handler would have done that. The value must be 0 to 5.
        /// </summary>
        private void SetThumbTrackBarValue(int value)
        {
            if (!IsControllerInitialized())
                return;

            _thumbZoomToolStripTrackBar.ValueChanged -= new EventHandler(scrollThumbZoom_Scroll);
            _thumbZoomToolStripTrackBar.Value = value;
            _thumbZoomToolStripTrackBar.ValueChanged += new EventHandler(scrollThumbZoom_Scroll);
            SetThumbZoomImage(_thumbZoomFactorFloatItems[value]);
        }

        /// <summary>
        /// Maps the viewer's zoom up to the first listed level at or above it. Example: 0.9 passes
        /// 0.25 to 0.80 and stops at index 5, so the track bar goes to 5 and, outside fit mode, the
        /// combo reads "100%". A zoom above 3.00 leaves i at 10 and keeps its own value, so 4.0
        /// shows "400%".
        /// </summary>
        public void SetScale()
        {
            if (!IsControllerInitialized())
                return;

            double zoom = _viewerMain.ZoomFactor;
            int i = -1;
            foreach (double zoomLevel in _zoomFactorFloatItems)
            {
                ++i;
                if (zoom <= zoomLevel)
                {
                    zoom = zoomLevel;
                    break;
                }
            }
            // The index is clamped to the track bar's range, and any exception from setting it is
            // ignored so that the combo text is still updated.
            try
            {
                if (i < _zoomToolStripTrackBar.CrystalTrackBar.Minimum)
                    SetTrackBarValue(_zoomToolStripTrackBar.CrystalTrackBar.Minimum);
                else if (i > _zoomToolStripTrackBar.CrystalTrackBar.Maximum)
                    SetTrackBarValue(_zoomToolStripTrackBar.CrystalTrackBar.Maximum);
                else
                    SetTrackBarValue(i);
            }
            catch (Exception)
            {
            }

            // In fit mode the combo keeps showing "Fit" rather than a percentage.
            if (!IsFitImage())
            {
                // Convert.ToInt32 rounds, so 0.33 gives 33 and 0.66 gives 66.
                int zoomAsPercent = Convert.ToInt32(zoom * 100);
                string newValue = zoomAsPercent.ToString();
                newValue += "%";
                SetZoomComboText(newValue);
            }
        }

        protected virtual void ShowTrackerForViewMode()
        {
            // The pan tracker is shown only in ThumbView and ImageView; every other mode hides it.
            if (CurrentViewMode == CrystalViewMode.ThumbView || CurrentViewMode == CrystalViewMode.ImageView)
            {
                ShowTracker(true);
            }
            else
            {
                ShowTracker(false);
            }
        }

        public virtual void InitTrackerControl()
        {
            if (_viewerMain != null)
            {
                _viewerMain.SetupTrackerWindow();
            }
        }

        /// <summary>
        /// Stores the viewer's pan-on-zoom setting, then reapplies the tracker visibility for the
        /// current view mode.
        /// </summary>
        public virtual void ShowTrackerOnZoom(bool bShow)
        {
            if (_viewerMain != null)
            {
                _viewerMain.ShowPanOnZoom = bShow;

                ShowTrackerForViewMode();
            }
        }

        private void ShowTracker(bool bShow)
        {
            if (_viewerMain != null)
            {
                _viewerMain.ShowTrackerWindow(bShow);
            }
        }

        protected void ShowThumbZoomForViewMode()
        {
            if (_thumbToolStrip == null)
                return;

            // Outside ThumbView the toolbar is hidden and the grid uses the split zoom of 0.45f.
            // _cachedThumbZoom is left untouched, so returning to ThumbView restores the user's
            // level.
            if (_currentViewMode == CrystalViewMode.ThumbView)
            {
                SetThumbTrackBarValue(_cachedThumbZoom);
                _thumbToolStrip.Visible = true;
            }
            else
            {
                _thumbToolStrip.Visible= false;
                SetThumbTrackBarValue(_defaultThumbSplitZoom);
            }
        }
    }
}
