/*
 * Tests the thumbnail grid and navigation: clicking a cell, stepping with buttons, methods and
 * keys, thumbnail zoom per view mode, collapsing groups, and centring the current image. The
 * expected positions rest on the grid's cell geometry: 108 pixel wide cells, 124 pixel tall rows
 * and a 25 pixel group header.
 */
using System.IO;
using System.Windows.Forms;
using Alletor.Crystal.Controls;
using Xunit;

namespace CrystalToolkit.Tests
{
    public class GridViewTests : CrystalTestBase
    {
        [Fact]
        public void ClickingAThumbnail_DisplaysItAndReportsItsIndex()
        {
            MakeImage("a.png", 20, 20);
            MakeImage("b.png", 30, 20);
            CrystalPictureShowController controller = Open(_folder);

            // Thumbnail cells are 108 pixels wide at the default thumbnail zoom, below a 25 pixel header.
            Mouse(controller.ImageGridView, "OnMouseDown", 160, 60);

            CrystalImageItem b = controller.Collector.GridModel[2];
            Assert.Same(b, controller.CurrentImage);
            Assert.Same(b.FullImage, controller.PictureShow.Image);
            Assert.Equal("Crystal Example - b.png", _form.Text);
            Assert.True(controller.ZoomComboBox.Enabled);
            Assert.True(controller.ZoomTrackBar.Enabled);
            Assert.Equal("Image 2", _form.StatusLabel.Text);
        }

        [Fact]
        public void Navigate_StepsPastHeadersAndStopsAtEitherEnd()
        {
            MakeImage("a.png", 20, 20);
            MakeImage("b.png", 20, 20);
            MakeImage(Path.Combine("sub", "c.png"), 20, 20);
            CrystalPictureShowController controller = Open(_folder);

            _form.RightButton.PerformClick();
            Assert.Equal("b.png", controller.CurrentImage.ImageName);
            _form.RightButton.PerformClick();
            Assert.Equal("c.png", controller.CurrentImage.ImageName);
            // At the last image the right button is disabled, and MoveToRightImage leaves the
            // selection where it is.
            Assert.False(_form.RightButton.Enabled);
            controller.MoveToRightImage();
            Assert.Equal("c.png", controller.CurrentImage.ImageName);

            controller.MoveToFirstImage();
            Assert.Equal("a.png", controller.CurrentImage.ImageName);
            controller.MoveToLeftImage();
            Assert.Equal("a.png", controller.CurrentImage.ImageName);
            controller.MoveToLastImage();
            Assert.Equal("c.png", controller.CurrentImage.ImageName);

            Message message = Message.Create(controller.PictureShow.Handle, 0x100, (System.IntPtr)Keys.Left, System.IntPtr.Zero);
            // The message carrying Keys.Left, passed through the picture show, moves back from
            // c.png to b.png.
            controller.PictureShow.PreProcessMessage(ref message);
            Assert.Equal("b.png", controller.CurrentImage.ImageName);
            // Keys.A is not handled by the grid, so it returns false and the selection stays on
            // b.png.
            Assert.False(controller.ImageGridView.ProcessKeystroke(ref message, Keys.A));
            Assert.Equal("b.png", controller.CurrentImage.ImageName);
        }

        [Fact]
        public void ThumbnailZoom_FollowsTheTrackBarAndTheViewMode()
        {
            MakeImage("a.png", 20, 20);
            CrystalPictureShowController controller = Open(_folder);

            _form.ThumbTrackBar.Value = 4;
            Assert.Equal(0.9f, controller.ImageGridView.ZoomFactor);
            controller.CurrentViewMode = CrystalViewMode.ImageView;
            Assert.False(_form.ThumbToolStrip.Visible);
            // In image view the grid uses half of the thumbnail view's zoom, 0.45 against 0.9, and
            // switching back restores 0.9.
            Assert.Equal(0.45f, controller.ImageGridView.ZoomFactor);
            controller.CurrentViewMode = CrystalViewMode.ThumbView;
            Assert.True(_form.ThumbToolStrip.Visible);
            Assert.Equal(0.9f, controller.ImageGridView.ZoomFactor);
        }

        [Fact]
        public void CollapsedGroups_AreSkippedAndCenterImageScrollsToTheMiddle()
        {
            for (int i = 10; i < 40; i++)
                MakeImage("a" + i + ".png", 20, 20);
            MakeImage(Path.Combine("sub", "z.png"), 20, 20);
            CrystalPictureShowController controller = Open(_folder);
            CrystalImageGridView gridView = controller.ImageGridView;

            // (5, 5) lies in the first group's header; clicking it collapses that group, so the
            // first image reached is z.png in "sub", and a second click expands it again.
            Mouse(gridView, "OnMouseDown", 5, 5);
            controller.MoveToFirstImage();
            Assert.Equal("z.png", controller.CurrentImage.ImageName);
            Mouse(gridView, "OnMouseDown", 5, 5);
            controller.MoveToFirstImage();
            Assert.Equal("a10.png", controller.CurrentImage.ImageName);

            controller.SelectImage(controller.Collector.GridModel[25]);
            gridView.AutoScrollPosition = new System.Drawing.Point(0, 0);
            controller.CenterCurrentImage();
            // Index 25 is the 25th image, a34.png, at zero-based position 24 after the header, so
            // its row is 24 divided by the number of 108 pixel columns; with 5 columns that is row
            // 4.
            int row = 24 / (gridView.ClientSize.Width / 108);
            // The cell's centre (header 25 + row * 124 + half a row, 62) must land mid-view; with
            // row 4 and a 400 pixel client that is 583 - 200 = 383.
            Assert.Equal(25 + row * 124 + 62 - gridView.ClientSize.Height / 2, -gridView.AutoScrollPosition.Y);
        }
    }
}
