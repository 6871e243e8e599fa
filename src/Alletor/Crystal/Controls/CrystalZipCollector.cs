/*
 * Collects images from a zip archive by extracting it into a per-archive folder under the user's
 * application data path, then collecting from that folder through the base file collector.
 * InitCompressedFile must run first to set the archive name and ImageLocation. CollectImages then
 * extracts and collects, and Dispose closes any open archive and deletes the extracted folder.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Alletor.Crystal.Tools;

namespace Alletor.Crystal.Controls
{
    [System.ComponentModel.ToolboxItem(false)]
    public class CrystalZipCollector : CrystalFileCollector, ICrystalCompressedCollector
    {
        public string UnpackLocationRoot{
            get { return _unpackLocationRoot; }
            set { _unpackLocationRoot = value; }
        }   

        public string CompressedFileName {
            get { return _zipFileName; }
            set { _zipFileName = value; }
        }

        /// <summary>
        /// Opens the archive only when first read and reopens it when CompressedFileName changes,
        /// closing the previous ZipFile. Returns null when no name is set.
        /// </summary>
        public object CompressedFile {
            get { 
                if (CompressedFileName == null || CompressedFileName == String.Empty)
                    return null;

                if (_zipFile == null || _zipFile.Name != CompressedFileName)
                {
                    if (_zipFile != null)
                        _zipFile.Close();
                    _zipFile = new ZipFile(CompressedFileName);
                }

                return _zipFile;
            }
        }

        string _unpackLocationRoot = String.Empty;
        /// <summary>
        /// Passed to FastZip as its file filter when extracting.
        /// </summary>
        readonly string _fileFilter = ".bmp|.jpg|.jpeg|.gif|.png|.exif|.tiff";

        string _zipFileName = String.Empty;
        
        protected ZipFile _zipFile = null;

        public CrystalZipCollector()
        {
            StringBuilder rootLocation = new StringBuilder();
               rootLocation.Append(Application.UserAppDataPath);
                rootLocation.Append(@"\");
                rootLocation.Append("unpack");
            UnpackLocationRoot = rootLocation.ToString();
        }       

        public void InitCompressedFile(string compressedFileName)
        {
            // A null, empty or missing path is ignored, and the previous settings are kept.
            if (compressedFileName == null ||
                compressedFileName == String.Empty ||
                !File.Exists(compressedFileName))
                return;

            CompressedFileName = compressedFileName;

            // The folder name is the hash of the lowercased path, so paths that differ only in
            // case share one extraction folder, <root>\<hash>.
            int hash = compressedFileName.ToLower().GetHashCode();
            string loc = UnpackLocationRoot;
            loc += @"\";
            loc += hash.ToString();

            ImageLocation = loc;
            if (!Directory.Exists(ImageLocation))
                Directory.CreateDirectory(ImageLocation);
        }

        public bool UncompressFiles() 
        {
            // Returns true whenever ExtractZip returns without throwing.
            FastZip fz = new FastZip();
            fz.ExtractZip(CompressedFileName, ImageLocation, _fileFilter);
            return true;
        }

        public bool RemovedUncompressedFiles() 
        {
            // Deletes the extraction folder recursively, but only when ImageLocation contains the
            // unpack root, so a location outside that root is never removed.
            if (!String.IsNullOrEmpty(UnpackLocationRoot) &&
                ImageLocation.Contains(UnpackLocationRoot))
            {
                CrystalLogger.LogEvent(String.Format("Removing Uncompressed Files from Zip: {0}", ImageLocation));
                if (Directory.Exists(ImageLocation))
                    Directory.Delete(ImageLocation, true);
            }
            return true;
        }

        public override bool CollectImages() 
        {
            // Returns false when there is no existing archive file or no grid view.
            if (CompressedFileName == null ||
                CompressedFileName == String.Empty ||
                !File.Exists(CompressedFileName))
                    return false;

            if (GridView == null)
                return false;

            PurgeImages();

            // Any open archive is closed before extraction, so the ZipFile opened by
            // CompressedFile is not kept open during it.
            if (_zipFile != null)
                _zipFile.Close();
            _zipFile = null;

            if (UncompressFiles()) {
                // The images are collected from the extracted folder through a group item that
                // points at ImageLocation.
                CrystalGroupItem item = new CrystalGroupItem();
                item.ImageLocation = ImageLocation;
                return CollectModelImages(item);
            }
            else
                return false;
        }

        public override void Dispose() 
        {
            // Base disposal runs first, then the archive is closed and the extracted files are
            // deleted.
            base.Dispose();
            if (_zipFile != null)
                _zipFile.Close();
            RemovedUncompressedFiles();
        }
    }
}
