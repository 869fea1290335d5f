/*
 * Shows one full-size photo of a photo task and lets the user delete it or retake it. The task,
 * the list of file paths and a 1-based CurrentPhotoIndex come in as navigation parameters, and the
 * index selects SourceItems[CurrentPhotoIndex - 1] for display. Deleting removes that path and
 * closes this modal page with the shortened list and "IsPhotoDeleted". Retaking replaces the path
 * in place. OnNavigatedFrom hands the list, the task and the index back to the page beneath.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class PhotoViewPageViewModel : ViewModelBase
    {
        private readonly IImageService imageService;
        private int currentPhotoIndex;
        private ImageSource imageSource;
        private PeriodicTask periodicTask;

        /// <summary>
        /// The 1-based position in SourceItems of the shown photo; for example, 1 for the first
        /// path.
        /// </summary>
        public int CurrentPhotoIndex
        {
            get => currentPhotoIndex;
            set => SetProperty(ref currentPhotoIndex, value);
        }

        public ImageSource ImageSource
        {
            get => imageSource;
            set => SetProperty(ref imageSource, value);
        }

        public PeriodicTask PeriodicTask
        {
            get => periodicTask;
            set => SetProperty(ref periodicTask, value);
        }

        public List<string> SourceItems { get; }

        public IAsyncCommand DeletePhotoCommand { get; }

        public IAsyncCommand EditPhotoCommand { get; }

        public PhotoViewPageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;

            SourceItems = new List<string>();

            DeletePhotoCommand = new AsyncCommand(DeletePhotoAsync);
            EditPhotoCommand = new AsyncCommand(EditPhotoAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("CurrentPhotoIndex", out int currentPhotoIndex))
            {
                CurrentPhotoIndex = currentPhotoIndex;
            }

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask task))
            {
                PeriodicTask = task;
            }

            if (parameters.TryGetValue("FilePathCollection", out ICollection<string> navigatedSourceCollection))
            {
                SourceItems.ReplaceRange(navigatedSourceCollection);

                // An image is shown only when the index is within the list. For example, with 3
                // paths, index 3 shows SourceItems[2], while index 4 leaves the previous
                // ImageSource in place.
                if (SourceItems.Count >= CurrentPhotoIndex)
                {
                    ImageSource = ImageSource.FromFile(SourceItems[CurrentPhotoIndex - 1]);
                }
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Each value is added only if the navigating call did not set it, so the list and flag
            // passed by DeletePhotoAsync take precedence.
            if (!parameters.ContainsKey("FilePathCollection"))
            {
                parameters.Add("FilePathCollection", SourceItems);
            }

            if (!parameters.ContainsKey("PeriodicTask"))
            {
                parameters.Add("PeriodicTask", PeriodicTask);
            }

            if (!parameters.ContainsKey("CurrentPhotoIndex"))
            {
                parameters.Add("CurrentPhotoIndex", CurrentPhotoIndex);
            }
        }

        private async Task DeletePhotoAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            ShowLoading();

            // Remove by value drops the first entry equal to the current path. The page does not
            // refresh the shown image, because it closes straight away.
            SourceItems.Remove(SourceItems[CurrentPhotoIndex - 1]);

            // IsPhotoDeleted makes the list page close too when this delete leaves the list empty.
            var parameters = new NavigationParameters
            {
                { "PeriodicTask", PeriodicTask },
                { "FilePathCollection", SourceItems },
                { "IsPhotoDeleted", true }
            };

            await NavigationService.TryNavigateModallyBackAsync(parameters, false);

            HideLoading();

            IsRunning = false;
        }

        /// <summary>
        /// Retakes the current photo. The new file replaces the path at the same index, so order
        /// and count stay the same, and the page stays open showing the new image.
        /// </summary>
        private async Task EditPhotoAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (!await ValidateCameraPermissionsAsync())
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                GlobalSettings.IsInForeground = true;
                var file = await MediaPicker.CapturePhotoAsync();

                // A cancelled capture returns here, and the finally block still resets the loading
                // state and IsRunning.
                if (file == null || string.IsNullOrEmpty(file.FullPath))
                {
                    return;
                }

                var resizedImageStream = await imageService.OptimizeImageAsync(file.FullPath, 80);
                var filePath = await imageService.SaveByteArrayAsync(resizedImageStream.ToArray());

                SourceItems[CurrentPhotoIndex - 1] = filePath;

                ImageSource = ImageSource.FromFile(filePath);
            }
            catch (System.Exception exception)
            {
                Logger.Report(exception);
            }
            finally
            {
                HideLoading();

                IsRunning = false;
            }
        }
    }
}
