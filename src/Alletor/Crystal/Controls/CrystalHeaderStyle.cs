/*
 * Holds the display settings for a header: a size that starts at 25 by 25 and one image each for
 * the collapsed and expanded states. The constructor fills both images through
 * CrystalTools.GetAssemblyImage, passing the assembly that defines this class and a name constant
 * for each state.
 */
using System.Reflection;
using System.Drawing;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    public class CrystalHeaderStyle
    {
        Size _headerSize = new Size(25, 25);
        Image _collapsedImage;
        Image _expandedImage;

        public Size HeaderSize
        {
            get { return _headerSize; }
            set { _headerSize = value; }
        }

        public Image CollapsedImage
        {
            get { return _collapsedImage; }
            set { _collapsedImage = value; }
        }

        public Image ExpandedImage
        {
            get { return _expandedImage; }
            set { _expandedImage = value; }
        }

        /// <summary>
        /// Both images are looked up again for every new instance, and the setters can replace them
        /// afterwards.
        /// </summary>
        public CrystalHeaderStyle()
        {
            CollapsedImage = CrystalTools.GetAssemblyImage(Assembly.GetAssembly(typeof(CrystalHeaderStyle)), 
                                                                   CrystalTools.CollapsedImageName);

            ExpandedImage = CrystalTools.GetAssemblyImage(Assembly.GetAssembly(typeof(CrystalHeaderStyle)), 
                                                                  CrystalTools.ExpandedImageName);            
        }
    }
}
