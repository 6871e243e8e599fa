/*
 * Carries the chosen item from the grid view's selection event. Its constructor sets only the
 * item, so StartIndex and EndIndex stay -1 and MultiSelect false unless the sender sets them.
 */
using System;

namespace Alletor.Crystal.Controls
{
    public class CrystalImageSelectEventArgs : EventArgs
    {
        public CrystalImageItem selectedImage;
        public bool MultiSelect;
        public int StartIndex = -1;
        public int EndIndex = -1;

        public CrystalImageSelectEventArgs(CrystalImageItem imageItem)
        {
            selectedImage = imageItem;
        }
    }
}
