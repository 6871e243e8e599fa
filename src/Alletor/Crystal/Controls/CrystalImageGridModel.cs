using System.Collections.Generic;

namespace Alletor.Crystal.Controls
{
    /// <summary>
    /// The images of a collector in grid order, each folder's CrystalGroupItem header ahead of its images.
    /// </summary>
    public class CrystalImageGridModel : List<CrystalImageItem>
    {
        public int NextNonHeaderIndex(int index)
        {
            for (int i = System.Math.Max(index, 0); i < Count; i++)
            {
                if (!(this[i] is CrystalGroupItem))
                    return i;
            }
            return -1;
        }

        public int GetImageIndex(CrystalImageItem imageItem)
        {
            return IndexOf(imageItem);
        }
    }
}
