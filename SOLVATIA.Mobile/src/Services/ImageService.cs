/*
 * Decodes a photo with SkiaSharp, scales it down and re-encodes it as JPEG, either into a memory
 * stream for upload or into a file in the Photos folder. Each public method runs on the thread
 * pool through Task.Run. The optimizing path and the thumbnail path share Encode and differ only
 * in the size limit.
 */
using SOLVATIA.Mobile.Interfaces;
using SkiaSharp;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Shrinks camera photos before they are kept or uploaded. Files are written under the app's
    /// LocalApplicationData folder, beside the local database.
    /// </summary>
    public class ImageService : IImageService
    {
        private const int MaxPhotoSide = 1280;
        private const int MaxThumbnailSide = 240;

        private static string PhotoFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Photos");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Re-encodes the image as JPEG at the given quality, scaled down so its longer side is
        /// at most MaxPhotoSide.
        /// </summary>
        public Task<MemoryStream> OptimizeImageAsync(string filePath, int quality = 80)
        {
            return Task.Run(() => Encode(filePath, MaxPhotoSide, quality));
        }

        public Task<string> SaveByteArrayAsync(byte[] bytes)
        {
            return Task.Run(() =>
            {
                // Uses a new Guid per call, so each save writes a new file.
                var path = Path.Combine(PhotoFolder, $"{Guid.NewGuid()}.jpg");
                File.WriteAllBytes(path, bytes);
                return path;
            });
        }

        public Task<string> GenerateTumbnailImageAsync(string sourcePath)
        {
            return Task.Run(() =>
            {
                // Named after the source file, so a second thumbnail of the same source overwrites
                // the first.
                var path = Path.Combine(PhotoFolder, $"{Path.GetFileNameWithoutExtension(sourcePath)}_thumb.jpg");
                using (var stream = Encode(sourcePath, MaxThumbnailSide, 80))
                {
                    File.WriteAllBytes(path, stream.ToArray());
                }

                return path;
            });
        }

        private static MemoryStream Encode(string filePath, int maxSide, int quality)
        {
            // SKBitmap.Decode gives null for data it cannot read; that becomes an
            // InvalidDataException, which faults the returned task.
            using (var original = SKBitmap.Decode(filePath) ?? throw new InvalidDataException($"Not an image: {filePath}"))
            {
                // Example: a 4000x3000 photo with maxSide 1280 gives scale 0.32 and a 1280x960
                // result. An 800x600 photo keeps scale 1, so images are never enlarged.
                var scale = Math.Min(1.0, (double)maxSide / Math.Max(original.Width, original.Height));
                // Max(1, ...) keeps very thin images valid: 5000x2 scaled to 240 would otherwise
                // round its height down to 0.
                var info = new SKImageInfo(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));

                using (var resized = original.Resize(info, SKFilterQuality.Medium))
                using (var image = SKImage.FromBitmap(resized))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    var result = new MemoryStream();
                    data.SaveTo(result);
                    // Rewound so the caller reads from the start; the caller owns and disposes the
                    // stream.
                    result.Position = 0;
                    return result;
                }
            }
        }
    }
}
