/*
 * Tests the picture show through its controller: zoom combo box, track bar and resizing kept in
 * step, the pan tracker form's visibility and dragging, the slide show timer, and full-screen
 * mode.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alletor.Crystal.Controls;
using Alletor.Crystal.Tools;
using Xunit;

namespace CrystalToolkit.Tests
{
    public class PictureShowTests : CrystalTestBase
    {
        [Fact]
        public void Zoom_ComboTrackBarAndResizeStayInStep()
        {
            MakeImage("a.png", 400, 200);
            CrystalPictureShowController controller = Open(_folder);
            CrystalPictureShow pictureShow = controller.PictureShow;

            // Entry 8 is 200%, which selects scrollable mode with a factor of 2.0 and moves the
            // track bar to 8; resizing the form then leaves both unchanged.
            controller.ZoomComboBox.SelectedIndex = 8;
            Assert.Equal(SizeMode.Scrollable, pictureShow.ImageSizeMode);
            Assert.Equal(2.0f, pictureShow.ZoomFactor);
            Assert.Equal(8, controller.ZoomTrackBar.Value);
            _form.Width += 50;
            Assert.Equal(8, controller.ZoomTrackBar.Value);
            Assert.Equal("200%", controller.ZoomComboBox.Text);

            controller.ZoomTrackBar.Value = 2;
            Assert.Equal("50%", controller.ZoomComboBox.Text);
            Assert.Equal(0.5f, pictureShow.ZoomFactor);

            // Entry 11 switches to ratio stretch: the 400x200 image keeps its 2:1 ratio and fills
            // either the client's width or its height.
            controller.ZoomComboBox.SelectedIndex = 11;
            Assert.Equal(SizeMode.RatioStretch, pictureShow.ImageSizeMode);
            Rectangle shown = pictureShow.ImageRectangle;
            Assert.Equal(2.0, (double)shown.Width / shown.Height, 1);
            Assert.True(shown.Width == pictureShow.ClientSize.Width || shown.Height == pictureShow.ClientSize.Height);
        }

        [Fact]
        public void PanTracker_ShowsOnZoomScrollsByDragStaysClosedAndLetsTheAppExit()
        {
            // A 2000x150 image zoomed to 200% overflows the picture show, which makes the tracker
            // form appear.
            MakeImage("a.png", 2000, 150);
            CrystalPictureShowController controller = Open(_folder);
            // The tracker form is the example form's first owned form and starts hidden.
            CrystalTrackerForm trackerForm = (CrystalTrackerForm)_form.OwnedForms[0];
            CrystalPictureTracker tracker = trackerForm.Tracker;
            Assert.False(trackerForm.Visible);

            controller.ZoomComboBox.SelectedIndex = 8;
            Assert.True(trackerForm.Visible);
            Rectangle view = tracker.ViewRectangle;
            Mouse(tracker, "OnMouseDown", view.X + 2, view.Y + 2);
            // Dragging from just inside the frame moves it right and down, so the picture show
            // scrolls and AutoScrollPosition.X becomes negative, while the frame stays inside the
            // fitted thumbnail.
            Mouse(tracker, "OnMouseMove", view.X + 500, view.Y + 500);
            Mouse(tracker, "OnMouseUp", view.X + 500, view.Y + 500);
            Assert.True(controller.PictureShow.AutoScrollPosition.X < 0);
            Rectangle image = CrystalTools.FitRectangle(controller.PictureShow.Image.Size, tracker.ClientRectangle);
            Assert.True(image.Contains(tracker.ViewRectangle));

            // After the user closes the tracker, zooming does not show it again, but
            // ShowTrackerOnZoom(true) does, so the form survives Close; slide show mode hides it.
            trackerForm.Close();
            Assert.False(trackerForm.Visible);
            controller.ZoomComboBox.SelectedIndex = 10;
            Assert.False(trackerForm.Visible);
            controller.ShowTrackerOnZoom(true);
            Assert.True(trackerForm.Visible);
            controller.CurrentViewMode = CrystalViewMode.SlideShowMode;
            Assert.False(trackerForm.Visible);

            CancelEventArgs exit = new CancelEventArgs();
            // Application.Exit is not cancelled by the tracker form, and the form is disposed by
            // it.
            Application.Exit(exit);
            Assert.False(exit.Cancel);
            Assert.True(trackerForm.IsDisposed);
        }

        [Fact]
        public void SlideShow_MovesOnToTheNextImageOnTheTimer()
        {
            MakeImage("a.png", 30, 30);
            MakeImage("b.png", 40, 40);
            CrystalPictureShowController controller = Open(_folder);

            // The first image, 30 pixels wide, is shown at once; after 2.5 s of pumping the timer
            // has moved on to the 40 pixel b.png.
            Assert.True(controller.StartSlideShow(1));
            Assert.Equal(CrystalViewMode.SlideShowMode, controller.CurrentViewMode);
            Assert.Equal(30, controller.PictureShow.Image.Width);
            Pump(2500);
            Assert.Equal(40, controller.PictureShow.Image.Width);

            // Re-collecting from an empty folder leaves no image, so a slide show can neither be
            // offered nor started.
            controller.InitCollector(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(_folder, "empty")).FullName);
            Assert.False(controller.CanStartSlideShow());
            Assert.False(controller.StartSlideShow(0));
        }

        [Fact]
        public void FullScreenMode_FitsTheImage()
        {
            MakeImage("a.png", 30, 30);
            CrystalPictureShowController controller = Open(_folder);
            controller.ZoomComboBox.SelectedIndex = 8;

            // Full screen replaces the earlier 200% zoom with ratio stretch at a factor of 1.0.
            controller.FullScreenMode();
            Assert.Equal(CrystalViewMode.FullScreenView, controller.CurrentViewMode);
            Assert.Equal(SizeMode.RatioStretch, controller.PictureShow.ImageSizeMode);
            Assert.Equal(1.0f, controller.PictureShow.ZoomFactor);
        }
    }
}
