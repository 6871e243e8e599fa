/*
 * Members of a collector that unpacks a compressed file below UnpackLocationRoot and can remove
 * the unpacked files again.
 */
namespace Alletor.Crystal.Controls
{
    public interface ICrystalCompressedCollector
    {
        string UnpackLocationRoot { get; set; }
        string CompressedFileName { get; set; }
        object CompressedFile { get; }
        void InitCompressedFile(string compressedFileName);
        bool UncompressFiles();
        bool RemovedUncompressedFiles();
    }
}
