/*
 * Holds an image with its caption, rectangle and zoom scale as public fields that callers read and
 * write directly.
 */
using System.Drawing;
using System.ComponentModel;

namespace Alletor.Crystal.Controls
{
   [ToolboxItem(false)]
   public class CrystalImageDisplayInfo
   {
      public Image DisplayImage = null;
      public Rectangle imageRect = new Rectangle(0,0,0,0);
      public float zoomScale = 1.0F;
      public string imageTitle = string.Empty;

      public CrystalImageDisplayInfo ()
      {
         DisplayImage = null;
         imageTitle = string.Empty;
      }

      /// <summary>
      /// Only the image and caption are set here; imageRect stays empty and zoomScale stays 1.0
      /// from the field initializers.
      /// </summary>
      public CrystalImageDisplayInfo (Image displayImage, string imageCaption)
      {
         DisplayImage = displayImage;
         imageTitle = imageCaption;
      }
   }
}
