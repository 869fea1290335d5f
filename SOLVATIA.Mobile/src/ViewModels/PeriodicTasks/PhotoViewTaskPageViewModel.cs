/*
 * Drives a page that shows one photo of a periodic task's photo series and lets the user retake
 * it, add the next one, review the list or upload it. Photos are captured with MediaPicker, then
 * compressed and saved through IImageService. Their file paths are kept in SourceItems, and
 * CurrentPhotoIndex is a 1-based position in that list. Taking the next photo pushes a new
 * instance of the same page modally with the index raised by one. Leaving a page without an index
 * parameter lowers the index and drops the last path, so the list travels forward and back through
 * navigation parameters. Uploading sends the shown photo, creates a photo report and marks the
 * task OnVerification.
 */
#region References
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
#endregion References

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class PhotoViewTaskPageViewModel : ViewModelBase
    {
        #region Constructors

        public PhotoViewTaskPageViewModel(IImageService imageService)
        {
            this.imageService = imageService;

            // SourceItems is created once and never reassigned; incoming path lists are copied
            // into it with ReplaceRange, so any code holding this instance keeps the same list.
            SourceItems = new List<string>();
            TakeNextPhotoCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(TakeNextPhotoAsync);
            UploadPhotoCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(UploadPhotoAsync);
            EditPhotoCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(EditPhotoAsync);
            ApplyCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(ApplyAsync);
        }

        #endregion Constructors

        #region Private Fields

        /// <summary>
        /// Compresses captured photos and writes the result to a file whose path goes into
        /// SourceItems.
        /// </summary>
        private readonly IImageService imageService;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// 1-based position of the shown photo in SourceItems; 0 means none, and every lookup uses
        /// CurrentPhotoIndex - 1.
        /// </summary>
        public int CurrentPhotoIndex
        {
            get => currentPhotoIndex;
            set
            {
                SetProperty(ref currentPhotoIndex, value);
            }
        }

        public bool CanApply
        {
            get => canApply;
            set
            {
                SetProperty(ref canApply, value);
            }
        }

        public bool CanTakeNext
        {
            get => canTakeNext;
            set
            {
                SetProperty(ref canTakeNext, value);
            }
        }

        public ImageSource ImageSource
        {
            get => imageSource;
            set
            {
                SetProperty(ref imageSource, value);
            }
        }
        public PeriodicTask PeriodicTask
        {
            get => periodicTask;
            set
            {
                SetProperty(ref periodicTask, value);
            }
        }

        public List<string> SourceItems { get; }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand TakeNextPhotoCommand { get; }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand UploadPhotoCommand { get; }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand EditPhotoCommand { get; }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand ApplyCommand { get; }



        #endregion Public Properties

        #region Private Fields

        private int currentPhotoIndex;
        private bool canApply;
        private bool canTakeNext;
        ImageSource imageSource;
        PeriodicTask periodicTask;

        #endregion Private Fields

        #region Protected Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A PhotoSent entry makes the page pass the whole parameter set one more modal step
            // back without touching its own state, so the entry unwinds a stack of these pages.
            if (parameters.TryGetValue("PhotoSent", out NavigationParameters photoSentParameters))
            {
                _ = NavigationService.TryNavigateModallyBackAsync(parameters);
                return;
            }

            if (parameters.TryGetValue("CurrentPhotoIndex", out int currentPhotoIndex))
            {
                CurrentPhotoIndex = currentPhotoIndex;
            }

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;

                // With MaxPhotoCount 3, index 2 allows another photo, but index 3 doesn't; a task
                // allowing only one photo leaves both flags false.
                CanTakeNext = PeriodicTask.MaxPhotoCount > 1 && CurrentPhotoIndex < PeriodicTask.MaxPhotoCount;
                // CanApply fails only once the index exceeds the maximum, so with MaxPhotoCount 3
                // and index 3 it is still true.
                CanApply = PeriodicTask.MaxPhotoCount > 1 && !(CurrentPhotoIndex > PeriodicTask.MaxPhotoCount);
            }

            if (parameters.TryGetValue("FilePathCollection", out ICollection<string> filepaths))
            {
                SourceItems.ReplaceRange(filepaths);
                // Shows the photo only when the position exists: index 2 with three paths shows
                // SourceItems[1], while index 0 or an index beyond the count keeps the previous
                // ImageSource.
                if (SourceItems.Count >= CurrentPhotoIndex && CurrentPhotoIndex > 0)
                {
                    ImageSource = ImageSource.FromFile(SourceItems[CurrentPhotoIndex - 1]);
                }

                // With no paths left there is nothing to show, so the empty list is sent back to
                // the previous page.
                if (!SourceItems.Any())
                {
                    var p = new NavigationParameters
                    {
                        { "FilePathCollection", SourceItems }
                    };
                    _ = NavigationService.TryNavigateModallyBackAsync(p);

                }
            }
        }


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Each entry is added only when the navigation call didn't supply it, so forward
            // navigations that pass all three keys leave this page's state untouched.
            if (!parameters.ContainsKey("PeriodicTask"))
            {
                parameters.Add("PeriodicTask", PeriodicTask);
            }

            if (!parameters.ContainsKey("CurrentPhotoIndex"))
            {
                // A navigation without CurrentPhotoIndex, such as a plain back step or the success
                // navigation that passes only PhotoSent, steps back one photo. Index 3 with three
                // paths becomes index 2 with the last path removed, and the previous page receives
                // both. The path dropped is always the last one, whatever the index.
                if (CurrentPhotoIndex > 0)
                {
                    CurrentPhotoIndex--;
                    var newSourceItems = SourceItems.Take(SourceItems.Count - 1).ToList();
                    SourceItems.ReplaceRange(newSourceItems);
                }
                parameters.Add("CurrentPhotoIndex", CurrentPhotoIndex);
            }

            if (!parameters.ContainsKey("FilePathCollection"))
            {
                parameters.Add("FilePathCollection", SourceItems);
            }
        }

        protected async Task TakeNextPhotoAsync()
        {
            // Ignores taps while a capture is in progress; IsRunning is cleared in finally.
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
                var photo = await MediaPicker.CapturePhotoAsync();

                // A cancelled capture yields null and returns with nothing changed; finally still
                // hides the loading indicator.
                if (photo == null || string.IsNullOrEmpty(photo.FullPath))
                {
                    return;
                }

                // Only the path of the compressed copy is stored, not the camera's original file.
                var compressedStream = await imageService.OptimizeImageAsync(photo.FullPath);
                var filePath = await imageService.SaveByteArrayAsync(compressedStream.ToArray());

                // Until MaxPhotoCount paths exist the new path is appended; once the list is full,
                // it replaces the current slot. With MaxPhotoCount 3, three paths and index 3,
                // SourceItems[2] is overwritten and the index becomes 4.
                if (SourceItems.Count < PeriodicTask.MaxPhotoCount)
                {
                    SourceItems.Add(filePath);

                }
                else
                {
                    SourceItems[CurrentPhotoIndex - 1] = filePath;
                }

                CurrentPhotoIndex++;

                // The next page gets the same task, the raised index and this list, and copies the
                // paths into its own SourceItems on arrival.
                var p = new NavigationParameters
                {
                    { "PeriodicTask", PeriodicTask },
                    { "CurrentPhotoIndex", CurrentPhotoIndex },
                    { "FilePathCollection", SourceItems }
                };
                await NavigationService.TryNavigateModallyAsync("PhotoViewTaskPage", p);
                return;

            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                return;
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }


        /// <summary>
        /// Retakes the photo at the current position in place with the same capture and compression
        /// steps as TakeNextPhotoAsync. The new path overwrites SourceItems[CurrentPhotoIndex - 1]
        /// and is shown without navigating, so the index must lie between 1 and the path count.
        /// </summary>
        protected async Task EditPhotoAsync()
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
                var photo = await MediaPicker.CapturePhotoAsync();

                if (photo == null || string.IsNullOrEmpty(photo.FullPath))
                {
                    return;
                }

                var compressedStream = await imageService.OptimizeImageAsync(photo.FullPath);
                var filePath = await imageService.SaveByteArrayAsync(compressedStream.ToArray());

                SourceItems[CurrentPhotoIndex - 1] = filePath;
                ImageSource = ImageSource.FromFile(filePath);
                return;

            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                return;
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }


        /// <summary>
        /// IsRunning is cleared only after the navigation call returns, so a second tap can't open
        /// the result page twice.
        /// </summary>
        protected async Task ApplyAsync()
        {
            if (IsRunning)
            {
                return;
            }
            IsRunning = true;
            var p = new NavigationParameters
                {
                    { "PeriodicTask", PeriodicTask },
                    { "FilePathCollection", SourceItems },
                    { "CurrentPhotoIndex", CurrentPhotoIndex }
                };
            await NavigationService.TryNavigateModallyAsync("PhotoListResultPage", p);
            IsRunning = false;
        }

        /// <summary>
        /// Uploads the photo shown on this page (its file in SourceItems) and reports it.
        /// </summary>
        protected async Task UploadPhotoAsync()
        {
            if (IsRunning)
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();
                // The FileStream itself is sent as the upload body through reader.BaseStream, and
                // both are disposed when the block ends, so the upload must finish inside it. A
                // missing file throws into the catch, which opens the error page.
                using (var stream = new FileStream(SourceItems[CurrentPhotoIndex - 1], FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(stream))
                {
                    // Each attempt uses a fresh GUID-based name, so a retry uploads under a new
                    // name.
                    var photoName = $"{Guid.NewGuid()}.jpg";

                    var photoUrl = await ApiService.UploadFileToBlob(new BlobFileDto
                    {
                        File = reader.BaseStream,
                        Name = photoName,
                        IsPrivate = false
                    });
                    // An empty URL counts as a failed upload; it is logged with the task id before
                    // the error page opens, and returning here still runs finally.
                    if (String.IsNullOrEmpty(photoUrl))
                    {
                        Logger.Log($"Empty Photo URL: PhotoName {photoName}, TaskId: {PeriodicTask.Id}");
                        await ShowErrorPageAsync();
                        return;
                    }

                    var photoUrls = new List<string>() { photoUrl };

                    if (!await ApiService.CreatePhotoReportAsync(PeriodicTask.Id, photoUrls))
                    {
                        await ShowErrorPageAsync();
                        return;
                    }
                }

                // The status changes only after both the upload and the report succeed. The update
                // sends just PeriodicStatus through an anonymous object, and its result isn't
                // checked before the success page is shown.
                PeriodicTask.PeriodicStatus = PeriodicTaskStatusType.OnVerification;

                await ApiService.UpdatePeriodicTaskAsync(PeriodicTask, new { PeriodicTask.PeriodicStatus });
                await ShowSuccessPageAsync();
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                await ShowErrorPageAsync();
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        protected async Task ShowSuccessPageAsync()
        {
            // The Thanks button only steps back modally; these popup settings reach the home page
            // nested under PhotoSent.
            var p = new TwoButtonsPopupParameters
                    {
                        ImageSource = "ic_good_job_emoji.png",
                        PageTitle = Translation.PhotoTaskTitle,
                        ContentTitle = Translation.GoodJobTitle,
                        ContentMessage = Translation.PhotoAcceptedMessage,
                        MainButtonTitle = Translation.ThanksTitle,
                        MainButtonCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(
                            () => NavigationService.TryNavigateModallyBackAsync()),
                    };
            var parameters = new NavigationParameters
                    {
                        {
                            "PhotoSent", new NavigationParameters
                            {
                                {nameof(TwoButtonsPopupParameters), p }
                            }
                        }
                    };
            // In Prism, the leading slash makes this an absolute navigation that rebuilds the
            // stack with the TasksPage tab selected.
            await NavigationService.TryNavigateAsync("/NavigationPage/TabbedHomePage?selectedTab=TasksPage", parameters);
        }
        /// <summary>
        /// The retry button calls UploadPhotoAsync again with the same photo.
        /// </summary>
        protected async Task ShowErrorPageAsync()
        {
            var p = new TwoButtonsPopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                PageTitle = Translation.PhotoTaskTitle,
                ContentTitle = Translation.ErrorSendPhotoTitle,
                ContentMessage = Translation.ErrorSendPhotoMessage,
                MainButtonTitle = Translation.TrySendAgainTitle,
                MainButtonCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(
                    UploadPhotoAsync),
                SecondaryButtonTitle = Translation.NotSendTitle,
                SecondaryButtonCommand = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(
                    () => NavigationService.TryNavigateAsync("/NavigationPage/TabbedHomePage?selectedTab=TasksPage")),
            };
            // Passing CurrentPhotoIndex keeps OnNavigatedFrom from stepping back a photo when the
            // error page opens, so a retry finds the same path. The secondary button goes to the
            // tasks tab without sending.
            var navParams = new NavigationParameters
            {
                { nameof(TwoButtonsPopupParameters), p },
                { "CurrentPhotoIndex", CurrentPhotoIndex }
            };

            await NavigationService.TryNavigateModallyAsync("PhotoSentPage", navParams);
        }


        #endregion Protected Methods
    }
}
