/*
 * One grid entry: a path with names derived from it, selection and corrupted flags, a full image
 * and a thumbnail. For "C:\pics\cat.jpg", ImageName is "cat.jpg", DisplayName is "cat" and the
 * tooltip is the whole path. Setting FullImage disposes the image it held before, but
 * ThumbnailImage is a plain field, so whoever replaces or drops a thumbnail must dispose it, as
 * PurgeImages does.
 */
using System;
using System.Drawing;
using System.IO;

namespace Alletor.Crystal.Controls
{
    public class CrystalImageItem
    {
        string _imagePath = String.Empty;
        Image _fullImage = null;
        Image _thumbnailImage = null;
        bool _selected = false;
        bool _imageCorrupted = false;

        public CrystalImageItem()
        {
        }

        public CrystalImageItem(string imagePath)
        {
            _imagePath = imagePath;
        }

        public string ImagePath {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        public string ImageName {
            get { return Path.GetFileName(_imagePath); }
        }

        public string DisplayName {
            get { return Path.GetFileNameWithoutExtension(_imagePath); }
        }

        public string ToolTipText {
            get { return _imagePath; }
        }

        public bool Selected {
            get { return _selected; }
            set { _selected = value; }
        }

        public bool ImageCorrupted {
            get { return _imageCorrupted; }
            set { _imageCorrupted = value; }
        }

        /// <summary>
        /// Setting another image, or null, disposes the one held before.
        /// </summary>
        public Image FullImage {
            get { return _fullImage; }
            set {
                // Setting the same image again keeps it; setting null disposes the current one.
                if (_fullImage != null && _fullImage != value)
                    _fullImage.Dispose();
                _fullImage = value;
            }
        }

        public Image ThumbnailImage {
            get { return _thumbnailImage; }
            // No disposal here: the owner of the previous thumbnail releases it.
            set { _thumbnailImage = value; }
        }
    }
}
