/*
 * CollectImages checks that a view is set and the folder exists, purges the old model, then builds
 * a new one depth-first. Each folder holding images gets a header followed by its files sorted
 * case-insensitively, and its subfolders follow in the same way. After refreshing the view, it
 * starts a background thread over a snapshot of the model that makes each thumbnail, asks the view
 * to repaint after every item, and raises ThumbnailComplete when it reaches the end.
 * StopCollection sets a volatile flag and joins that thread, and PurgeImages relies on it before
 * releasing images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// Collects the images of a folder and its subfolders, each folder that holds some under its own
    /// header, and makes their thumbnails on a background thread.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class CrystalFileCollector : CrystalCollector
    {
        /// <summary>
        /// Extensions are compared after ToLower, so "Photo.JPG" matches ".jpg".
        /// </summary>
        static readonly string[] _imageExtensions = new string[] { ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".exif", ".tiff" };
        /// <summary>
        /// Thumbnails are fitted inside a 160 by 160 square.
        /// </summary>
        const int _thumbnailSize = 160;

        Thread _thumbnailThread = null;
        /// <summary>
        /// Volatile so the worker thread sees the flag that StopCollection sets on another thread.
        /// </summary>
        volatile bool _stopThumbnails = false;

        public override bool CollectImages()
        {
            // Returns false before purging, so the existing model stays when there is no view or
            // the folder is missing.
            if (GridView == null || !Directory.Exists(ImageLocation))
                return false;

            // Stops any earlier thumbnail thread before the model is rebuilt.
            PurgeImages();

            CrystalGroupItem item = new CrystalGroupItem();
            item.ImageLocation = ImageLocation;
            return CollectModelImages(item);
        }

        protected bool CollectModelImages(CrystalGroupItem groupItem)
        {
            // The root folder gets a header only if it holds images itself.
            int imageCount = AddGroup(groupItem);
            GridView.RefreshView();

            _stopThumbnails = false;
            _thumbnailThread = new Thread(new ParameterizedThreadStart(MakeThumbnails));
            _thumbnailThread.IsBackground = true;
            // ToArray gives the thread its own list, so clearing the model on the UI thread does
            // not disturb its loop. The items themselves are still shared.
            _thumbnailThread.Start(GridModel.ToArray());
            // True when any folder in the tree holds an image. The thread is started even when
            // there are none.
            return imageCount > 0;
        }

        private int AddGroup(CrystalGroupItem groupItem)
        {
            List<string> files = new List<string>();
            // GetFiles lists only this folder; subfolders are reached through the recursion below.
            foreach (string file in Directory.GetFiles(groupItem.ImageLocation))
            {
                if (Array.IndexOf(_imageExtensions, Path.GetExtension(file).ToLower()) > -1)
                    files.Add(file);
            }
            files.Sort(StringComparer.OrdinalIgnoreCase);

            // A folder without images adds no header, but its subfolders are still scanned. A root
            // holding nothing but one subfolder with two images gives [sub header, image, image].
            if (files.Count > 0)
                GridModel.Add(groupItem);
            foreach (string file in files)
                GridModel.Add(new CrystalImageItem(file));

            int imageCount = files.Count;
            string[] folders = Directory.GetDirectories(groupItem.ImageLocation);
            Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
            foreach (string folder in folders)
            {
                CrystalGroupItem subGroup = new CrystalGroupItem();
                subGroup.ImageLocation = folder;
                // Depth-first, so a folder's own images come before any subfolder's header.
                imageCount += AddGroup(subGroup);
            }
            return imageCount;
        }

        private void MakeThumbnails(object items)
        {
            foreach (CrystalImageItem item in (CrystalImageItem[])items)
            {
                // Checked before each item, so a stop takes effect after at most the image in
                // progress.
                if (_stopThumbnails)
                    return;

                if (item is CrystalGroupItem)
                    continue;

                try
                {
                    // An unreadable or non-image file throws here and is marked corrupted instead.
                    using (Image image = Image.FromFile(item.ImagePath))
                    {
                        Rectangle thumbnailBounds = CrystalTools.FitRectangle(image.Size, new Rectangle(0, 0, _thumbnailSize, _thumbnailSize));
                        // Each side is kept at least 1 pixel, so a zero side from the fit never
                        // reaches the Bitmap constructor.
                        item.ThumbnailImage = new Bitmap(image, Math.Max(thumbnailBounds.Width, 1), Math.Max(thumbnailBounds.Height, 1));
                    }
                }
                catch (Exception)
                {
                    item.ImageCorrupted = true;
                }

                // Invalidate must run on the UI thread. BeginInvoke needs a window handle, so
                // repainting is skipped until the view has one.
                if (GridView.IsHandleCreated)
                    GridView.BeginInvoke(new MethodInvoker(GridView.Invalidate));
            }
            // Runs on the worker thread, and only when the loop finishes without being stopped.
            OnThumbnailComplete();
        }

        public override void StopCollection()
        {
            _stopThumbnails = true;
            // Blocks until the worker sees the flag. The worker only posts with BeginInvoke, so
            // waiting here on the UI thread does not deadlock.
            if (_thumbnailThread != null)
                _thumbnailThread.Join();
            _thumbnailThread = null;
        }
    }
}
