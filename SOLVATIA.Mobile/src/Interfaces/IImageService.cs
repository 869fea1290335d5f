using System.IO;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// Prepares photos for upload.
    /// </summary>
    public interface IImageService
    {
        /// <summary>
        /// Resizes and compresses the image file to a JPEG of the given quality.
        /// </summary>
        Task<MemoryStream> OptimizeImageAsync(string filePath, int quality = 80);

        /// <summary>
        /// Saves the bytes to a new local file and returns its path.
        /// </summary>
        Task<string> SaveByteArrayAsync(byte[] bytes);

        /// <summary>
        /// Makes a small copy of the image and returns the path of the new file.
        /// </summary>
        Task<string> GenerateTumbnailImageAsync(string sourcePath);
    }
}
