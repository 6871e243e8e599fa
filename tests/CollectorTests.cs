/*
 * Tests the collectors end to end through the example form: how a folder or a zip is listed in the
 * grid model under group headers, thumbnail generation and stopping it, corrupt files, refreshing
 * while keeping the selection, and the model's and factory's rules. Each test builds its files in
 * the base class's temp folder before opening it.
 */
using System.IO;
using Alletor.Crystal.Controls;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CrystalToolkit.Tests
{
    public class CollectorTests : CrystalTestBase
    {
        [Fact]
        public void BrowseFolder_ListsEachFolderUnderItsHeaderAndDisplaysTheFirstImage()
        {
            // b.png is written before a.png, so the expected order a, b shows that items are
            // sorted by name rather than by creation.
            MakeImage("b.png", 40, 30);
            MakeImage("a.png", 30, 40);
            MakeImage(Path.Combine("sub", "c.png"), 20, 20);
            // The empty subfolder must produce no header, which is why the model has 5 entries:
            // header, a, b, the sub header and c.
            Directory.CreateDirectory(Path.Combine(_folder, "empty"));

            CrystalPictureShowController controller = Open(_folder);
            WaitForThumbnails();

            CrystalImageGridModel model = controller.Collector.GridModel;
            Assert.Equal(5, model.Count);
            Assert.IsType<CrystalGroupItem>(model[0]);
            Assert.Equal("a.png", model[1].ImageName);
            Assert.Equal("b.png", model[2].ImageName);
            Assert.Equal(Path.Combine(_folder, "sub"), ((CrystalGroupItem)model[3]).ImageLocation);
            Assert.Equal("c.png", model[4].ImageName);
            Assert.NotNull(model[4].ThumbnailImage);
            Assert.Same(model[1], controller.CurrentImage);
            Assert.Same(model[1].FullImage, controller.PictureShow.Image);
        }

        [Fact]
        public void StopThumbnailer_StopsTheThumbnailThread()
        {
            // 31 large images (a.png and 30 copies) make thumbnailing slow enough that it can be
            // stopped partway.
            string image = MakeImage("a.png", 3000, 3000);
            for (int i = 0; i < 30; i++)
                File.Copy(image, Path.Combine(_folder, "copy" + i + ".png"));

            CrystalPictureShowController controller = Open(_folder);
            controller.StopThumbnailer();
            // The model holds 32 entries with its header, so made < 32 shows the thread was
            // stopped before finishing, and an unchanged count after 500 ms of message pumping
            // shows it did not continue.
            int made = CountThumbnails();
            Pump(500);

            Assert.Equal(made, CountThumbnails());
            Assert.True(made < 32);
        }

        [Fact]
        public void BrowseZip_UnpacksBelowTheRootAndClosingRemovesIt()
        {
            MakeImage(Path.Combine("zipped", "a.png"), 20, 20);
            MakeImage(Path.Combine("zipped", "inner", "b.png"), 20, 20);
            string zip = Path.Combine(_folder, "pics.zip");
            // FastZip zips the "zipped" folder recursively with no filter, so the archive holds
            // a.png and inner/b.png.
            new FastZip().CreateZip(zip, Path.Combine(_folder, "zipped"), true, null);

            CrystalPictureShowController controller = Open(zip);
            WaitForThumbnails();
            CrystalZipCollector collector = (CrystalZipCollector)controller.Collector;

            Assert.StartsWith(collector.UnpackLocationRoot, collector.ImageLocation);
            // Header, a.png, the inner header, then b.png at index 3.
            Assert.Equal(4, collector.GridModel.Count);
            Assert.Equal("b.png", collector.GridModel[3].ImageName);
            Assert.Equal("a.png", controller.CurrentImage.ImageName);
            _form.Close();
            // Closing the form removes the unpacked folder again.
            Assert.False(Directory.Exists(collector.ImageLocation));
        }

        [Fact]
        public void CorruptImage_IsMarkedByTheThumbnailerAndCannotBeLoaded()
        {
            MakeImage("a.png", 20, 20);
            File.WriteAllText(Path.Combine(_folder, "bad.png"), "not an image");

            CrystalPictureShowController controller = Open(_folder);
            WaitForThumbnails();
            // Index 0 is the header and a.png sorts before bad.png, so index 2 is the text file
            // posing as an image.
            CrystalImageItem bad = controller.Collector.GridModel[2];

            Assert.True(bad.ImageCorrupted);
            Assert.False(controller.Collector.GridModel[1].ImageCorrupted);
            Assert.False(controller.Collector.LoadImage(ref bad));
        }

        [Fact]
        public void Refresh_CollectsNewImagesAndKeepsTheSelectionByNameElseByIndex()
        {
            MakeImage("a.png", 20, 20);
            string b = MakeImage("b.png", 20, 20);
            CrystalPictureShowController controller = Open(_folder);
            // Moves the selection from a.png to b.png, so that the refresh has a selection to
            // keep.
            _form.RightButton.PerformClick();
            MakeImage("c.png", 20, 20);
            bool completed = false;
            controller.Collector.ThumbnailComplete += delegate { completed = true; };

            controller.Refresh();
            // The header plus a, b and c: the newly written c.png is picked up.
            Assert.Equal(4, controller.Collector.GridModel.Count);
            Assert.Equal("b.png", controller.CurrentImage.ImageName);
            WaitForThumbnails();
            Assert.True(completed);

            File.Delete(b);
            controller.Refresh();
            // With b.png gone the name no longer matches, so index 2, which held b and now holds
            // c, is selected.
            Assert.Equal("c.png", controller.CurrentImage.ImageName);
            Assert.Same(controller.CurrentImage.FullImage, controller.PictureShow.Image);
        }

        [Fact]
        public void CollectorRules()
        {
            CrystalImageGridModel model = new CrystalImageGridModel();
            model.Add(new CrystalGroupItem());
            model.Add(new CrystalImageItem("a.png"));
            model.Add(new CrystalGroupItem());
            // From a header the next image is returned, from an image that image itself, and -1
            // when only headers follow.
            Assert.Equal(1, model.NextNonHeaderIndex(0));
            Assert.Equal(1, model.NextNonHeaderIndex(1));
            Assert.Equal(-1, model.NextNonHeaderIndex(2));

            MakeImage("a.png", 20, 20);
            // The upper-case ".ZIP" extension still yields a zip collector, and the file need not
            // exist for the factory.
            Assert.IsType<CrystalZipCollector>(CrystalCollectorFactory.DefaultFactory.CreateCollector(Path.Combine(_folder, "missing.ZIP")));
            CrystalCollector collector = CrystalCollectorFactory.DefaultFactory.CreateCollector(_folder);
            Assert.IsType<CrystalFileCollector>(collector);
            Assert.Equal(_folder, collector.ImageLocation);
            // A collector used straight after creation, without SetupView, returns false from
            // CollectImages.
            Assert.False(collector.CollectImages());

            CrystalCollector missingZip = CrystalCollectorFactory.DefaultFactory.CreateCollector(Path.Combine(_folder, "missing.zip"));
            missingZip.SetupView(new CrystalImageGridView());
            Assert.False(missingZip.CollectImages());
        }
    }
}
