namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// The header entry that stands in the grid model ahead of one folder's images.
    /// </summary>
    public class CrystalGroupItem : CrystalImageItem
    {
        bool _collapsed = false;

        public string ImageLocation {
            get { return ImagePath; }
            set { ImagePath = value; }
        }

        public bool Collapsed {
            get { return _collapsed; }
            set { _collapsed = value; }
        }
    }
}
