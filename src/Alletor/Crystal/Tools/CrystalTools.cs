/*
 * Static helpers shared by the controls: loading an image from an assembly's embedded resources by
 * name, and fitting an image size into a bounding rectangle while keeping its aspect ratio.
 */
using System.Drawing;
using System.Reflection;

namespace Alletor.Crystal.Tools
{
    public class CrystalTools
    {
        public const string CollapsedImageName = "CrystalToolkit.Resources.Collapsed.bmp";
        public const string ExpandedImageName = "CrystalToolkit.Resources.Expanded.bmp";

        public static Image GetAssemblyImage(Assembly assembly, string imageName)
        {
            return Image.FromStream(assembly.GetManifestResourceStream(imageName));
        }

        /// <summary>
        /// The largest rectangle of the image's aspect ratio that fits centred in bounds.
        /// </summary>
        public static Rectangle FitRectangle(Size imageSize, Rectangle bounds)
        {
            // An empty or negative image size returns an empty rectangle, and this also avoids
            // dividing by zero below.
            if (imageSize.Width < 1 || imageSize.Height < 1)
                return Rectangle.Empty;

            // The smaller of the two ratios makes the image fit both ways: 400x200 in 100x100
            // bounds gives min(0.25, 0.5) = 0.25, which is 100x50 placed at (0, 25).
            float scale = System.Math.Min((float)bounds.Width / imageSize.Width, (float)bounds.Height / imageSize.Height);
            int width = (int)(imageSize.Width * scale);
            int height = (int)(imageSize.Height * scale);
            return new Rectangle(bounds.X + (bounds.Width - width) / 2, bounds.Y + (bounds.Height - height) / 2, width, height);
        }
    }
}
