/*
 * Builds a viewer window with a thumbnail grid on the left and a picture show on the right of a
 * split container, a toolbar with navigation, zoom, Open, Refresh and Slide Show buttons, a
 * thumbnail zoom strip and a status bar. The constructor creates and arranges the controls, but
 * they are handed to the single controller only in OnShown, in a fixed order that ends with
 * InitCollector on the source path. The status label follows the controller's
 * CrystalImageDisplayed event. Main takes the folder from the first command-line argument or uses
 * the current directory.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alletor.Crystal.Controls;

namespace CrystalExample
{
    /// <summary>
    /// The host program's part: lays out the controls and joins them through one CrystalPictureShowController.
    /// </summary>
    public class ExampleForm : Form
    {
        /// <summary>
        /// One controller is shared by every control on the form, and all toolbar buttons act
        /// through it.
        /// </summary>
        CrystalPictureShowController _controller = new CrystalPictureShowController();
        CrystalImageGridView _gridView = new CrystalImageGridView();
        CrystalPictureShow _pictureShow = new CrystalPictureShow();
        ToolStripButton _leftButton = new ToolStripButton("<");
        ToolStripButton _rightButton = new ToolStripButton(">");
        ToolStripComboBox _zoomComboBox = new ToolStripComboBox();
        CrystalToolStripTrackBar _zoomTrackBar = new CrystalToolStripTrackBar();
        CrystalToolStripTrackBar _thumbTrackBar = new CrystalToolStripTrackBar();
        ToolStrip _thumbToolStrip = new ToolStrip();
        ToolStripStatusLabel _statusLabel = new ToolStripStatusLabel();
        /// <summary>
        /// Held from the constructor until OnShown passes it to InitCollector.
        /// </summary>
        string _sourcePath;

        public ExampleForm(string sourcePath)
        {
            _sourcePath = sourcePath;
            Text = "Crystal Example";
            Size = new Size(1000, 700);

            SplitContainer splitContainer = new SplitContainer();
            splitContainer.Dock = DockStyle.Fill;
            _gridView.Dock = DockStyle.Fill;
            _pictureShow.Dock = DockStyle.Fill;
            splitContainer.Panel1.Controls.Add(_gridView);
            splitContainer.Panel2.Controls.Add(_pictureShow);

            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Items.Add(_leftButton);
            toolStrip.Items.Add(_rightButton);
            toolStrip.Items.Add(_zoomComboBox);
            toolStrip.Items.Add(_zoomTrackBar);
            toolStrip.Items.Add(new ToolStripButton("Open", null, new EventHandler(openButton_Click)));
            toolStrip.Items.Add(new ToolStripButton("Refresh", null, new EventHandler(refreshButton_Click)));
            toolStrip.Items.Add(new ToolStripButton("Slide Show", null, new EventHandler(slideShowButton_Click)));
            _thumbToolStrip.Items.Add(_thumbTrackBar);
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(_statusLabel);

            // The Fill split container is added first because Windows Forms docks controls in
            // reverse order of the Controls collection. The status strip (bottom) and the tool
            // strips (top) are therefore placed first, and the split container fills what is left.
            // The main toolbar is added after the thumbnail strip, so it sits above it.
            Controls.Add(splitContainer);
            Controls.Add(_thumbToolStrip);
            Controls.Add(toolStrip);
            Controls.Add(statusStrip);
            splitContainer.SplitterDistance = 400;
            // Subscribed in the constructor, so the handler is in place before OnShown starts
            // collecting.
            _controller.CrystalImageDisplayed += new EventHandler(controller_CrystalImageDisplayed);
        }

        public CrystalPictureShowController Controller { get { return _controller; } }
        public ToolStripButton LeftButton { get { return _leftButton; } }
        public ToolStripButton RightButton { get { return _rightButton; } }
        public CrystalToolStripTrackBar ThumbTrackBar { get { return _thumbTrackBar; } }
        public ToolStrip ThumbToolStrip { get { return _thumbToolStrip; } }
        public ToolStripStatusLabel StatusLabel { get { return _statusLabel; } }

        /// <summary>
        /// The wiring runs once the form is shown, when every control is already parented and
        /// sized. InitCollector comes last, after the views, zoom controls, buttons and tracker are
        /// registered.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _controller.InitController(_gridView, _pictureShow, this);
            _controller.InitZoomControls(_zoomTrackBar, _zoomComboBox);
            _controller.InitThumbZoomControls(_thumbTrackBar, _thumbToolStrip);
            _controller.InitNavButtons(_leftButton, _rightButton);
            _controller.InitTrackerControl();
            _controller.ShowTrackerOnZoom(true);
            _controller.MainAppCaption = Text;
            _controller.InitCollector(_sourcePath, 0);
        }

        private void controller_CrystalImageDisplayed(object sender, EventArgs e)
        {
            // A direct cast, so this handler throws if the event is ever raised with another
            // EventArgs type.
            CrystalImageSelectEventArgs args = (CrystalImageSelectEventArgs)e;
            _statusLabel.Text = String.Format("Image {0}", args.StartIndex);
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            _controller.OpenImageFolder();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            _controller.Refresh();
        }

        private void slideShowButton_Click(object sender, EventArgs e)
        {
            // A negative selected index is raised to 0, so with nothing selected the slide show
            // begins at the start of the model.
            _controller.StartSlideShow(Math.Max(_controller.GetSelectedItemIndex(), 0));
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // With no argument the current directory is the image source.
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : Environment.CurrentDirectory));
        }
    }
}
