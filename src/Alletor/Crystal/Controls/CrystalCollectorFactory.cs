/*
 * Chooses a collector by file extension. A path ending in ".zip" in any case, such as
 * "photos.ZIP", gets a zip collector opened on that file; any other path becomes a folder
 * collector's ImageLocation. CreateCollector is virtual, so a subclass can change the choice.
 */
using System;
using System.IO;

namespace Alletor.Crystal.Controls
{
    public class CrystalCollectorFactory
    {
        static CrystalCollectorFactory _defaultFactory = new CrystalCollectorFactory();

        public static CrystalCollectorFactory DefaultFactory {
            get { return _defaultFactory; }
        }

        public virtual CrystalCollector CreateCollector(string sourcePath)
        {
            if (String.Equals(Path.GetExtension(sourcePath), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                CrystalZipCollector zipCollector = new CrystalZipCollector();
                zipCollector.InitCompressedFile(sourcePath);
                return zipCollector;
            }

            CrystalFileCollector collector = new CrystalFileCollector();
            collector.ImageLocation = sourcePath;
            return collector;
        }
    }
}
