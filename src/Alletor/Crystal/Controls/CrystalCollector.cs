/*
 * Base for image sources: a subclass fills the shared GridModel in CollectImages and halts any
 * work in StopCollection. SetupView binds a grid view to that same model, and it must run before
 * either SelectImage overload, because both go through the view. LoadImage loads an item's full
 * image on demand. PurgeImages stops collection first, then releases every image and empties the
 * model.
 */
using System;
using System.Drawing;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// Collects images from a source into a grid model and shows them in a CrystalImageGridView.
    /// </summary>
    public abstract class CrystalCollector
    {
        string _imageLocation = String.Empty;
        CrystalImageGridModel _gridModel = new CrystalImageGridModel();
        /// <summary>
        /// Stays null until SetupView; the SelectImage methods dereference it.
        /// </summary>
        CrystalImageGridView _gridView = null;

        public event EventHandler ThumbnailComplete;

        public string ImageLocation {
            get { return _imageLocation; }
            set { _imageLocation = value; }
        }

        public CrystalImageGridModel GridModel {
            get { return _gridModel; }
        }

        public CrystalImageGridView GridView {
            get { return _gridView; }
        }

        public abstract bool CollectImages();

        public abstract void StopCollection();

        public void SetupView(CrystalImageGridView gridView)
        {
            _gridView = gridView;
            // The view and the collector share one model instance, so items added later appear
            // once the view's layout is refreshed.
            _gridView.GridModel = _gridModel;
        }

        protected void OnThumbnailComplete()
        {
            if (ThumbnailComplete != null)
                ThumbnailComplete(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the item's FullImage, and that setter disposes any previous one. On any failure
        /// it returns false and leaves FullImage unchanged.
        /// </summary>
        public bool LoadImage(ref CrystalImageItem imageItem)
        {
            try
            {
                // Image.FromFile keeps the file open until disposed. Copying into a new Bitmap and
                // disposing the source releases the file while keeping the pixels.
                using (Image image = Image.FromFile(imageItem.ImagePath))
                {
                    imageItem.FullImage = new Bitmap(image);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns on the first image whose file name matches exactly (ordinal, case-sensitive).
        /// Group headers are never matched.
        /// </summary>
        public bool SelectImage(string imageName)
        {
            foreach (CrystalImageItem item in _gridModel)
            {
                if (!(item is CrystalGroupItem) && item.ImageName == imageName)
                {
                    _gridView.SelectImage(item);
                    return true;
                }
            }
            return false;
        }

        public bool SelectImage(int index)
        {
            // Moves forward past headers: in a model of [header, a.jpg], index 0 becomes 1. A
            // negative result means no image lies at or after the index.
            index = _gridModel.NextNonHeaderIndex(index);
            if (index < 0)
                return false;

            _gridView.SelectImage(_gridModel[index]);
            return true;
        }

        public void PurgeImages()
        {
            // Collection is stopped first so that no worker writes to items while they are
            // released.
            StopCollection();
            foreach (CrystalImageItem item in _gridModel)
            {
                // The FullImage setter disposes the old image; thumbnails need an explicit
                // Dispose.
                item.FullImage = null;
                if (item.ThumbnailImage != null)
                    item.ThumbnailImage.Dispose();
            }
            _gridModel.Clear();
            // A purge can run before SetupView, when there is no view to refresh.
            if (_gridView != null)
                _gridView.RefreshView();
        }

        public virtual void Dispose()
        {
            PurgeImages();
        }
    }
}
