// Stand-in for Xamarin.Essentials (MediaPicker, FileResult): the camera and the gallery. Both
// return a copy of the image file PHONE_PHOTO names (in $PHONE_HOME/cache, like a new photo); with
// PHONE_PHOTO unset the user cancelled and they return null. The app sleeps while they are shown.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>A file the user picked or took.</summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(TakePhoto("IMG"));

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(TakePhoto("PICK"));

        /// <summary>The app sleeps while the camera or the gallery is shown and resumes after it.</summary>
        static FileResult TakePhoto(string prefix)
        {
            PhoneSettings.LeaveApp();
            try
            {
                return CopyPhoto(prefix);
            }
            finally
            {
                PhoneSettings.ReturnToApp();
            }
        }

        static FileResult CopyPhoto(string prefix)
        {
            var source = PhoneSettings.Get("PHONE_PHOTO");
            if (source == null)
            {
                return null;
            }
            source = Path.GetFullPath(source);
            if (!File.Exists(source))
            {
                throw new FileNotFoundException("PHONE_PHOTO names no file.", source);
            }
            var cache = Path.Combine(PhoneSettings.Home, "cache");
            Directory.CreateDirectory(cache);
            var target = Path.Combine(cache, $"{prefix}_{DateTime.UtcNow:yyyyMMdd_HHmmss}_{Guid.NewGuid():N}{Path.GetExtension(source)}");
            File.Copy(source, target);
            return new FileResult(target);
        }
    }
}
