using System;

namespace Alletor.Crystal.Controls
{
   /// <summary>
   /// Inherits from <see cref="EventArgs"/> and holds some additional properties
   /// that are useful for the event <see cref="CrystalImageBox.ZoomChanged"/>. 
   /// </summary>
   public class CrystalZoomEventArgs : EventArgs
   {
      public SizeMode CurrentSizeMode;
      public float CurrentZoomScale = 0.0F;
      public bool ZoomMagnify;

      /// <summary>
      /// Arguments come in a different order from the fields: magnify first, then size mode, then
      /// scale.
      /// </summary>
      public CrystalZoomEventArgs (bool magnify, SizeMode sizeMode, float currentScale)
      {
         CurrentSizeMode = sizeMode;
         CurrentZoomScale = currentScale;
         ZoomMagnify = magnify;
      }
   }
}
