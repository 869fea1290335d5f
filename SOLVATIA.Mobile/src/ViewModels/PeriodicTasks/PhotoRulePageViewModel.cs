/*
 * Shows the instruction screen of a photo periodic task and takes the first photo. The task
 * arrives as the "PeriodicTask" parameter and gets a localized default title when it has none. The
 * default instruction shows when the task has no instruction text. Taking a photo captures it with
 * the camera, shrinks it through the image service and saves the bytes to a file. It then closes
 * this modal page, nesting the task, index 1 and a one-path list under "OpenPhotoTask".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class PhotoRulePageViewModel : ViewModelBase
    {
        private readonly IImageService imageService;
        private PeriodicTask periodicTask;
        private bool showDefaultInstruction;

        public PeriodicTask PeriodicTask
        {
            get => periodicTask;
            set => SetProperty(ref periodicTask, value);
        }
        public bool ShowDefaultInstruction
        {
            get => showDefaultInstruction;
            set => SetProperty(ref showDefaultInstruction, value);
        }

        public IAsyncCommand TakePhotoCommand { get; set; }

        public PhotoRulePageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;
            TakePhotoCommand = new AsyncCommand(TakePhotoAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                periodicTask.TaskInstructionTitle = string.IsNullOrEmpty(periodicTask.TaskInstructionTitle) ? Translation.PhotoTitle : periodicTask.TaskInstructionTitle;

                PeriodicTask = periodicTask;
            }

            ShowDefaultInstruction = string.IsNullOrEmpty(PeriodicTask?.TaskInstruction);
        }

        /// <summary>
        /// Adds the task to the outgoing parameters only when the caller did not already supply
        /// one.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (!parameters.ContainsKey("PeriodicTask"))
            {
                parameters.Add("PeriodicTask", PeriodicTask);
            }
        }

        private async Task TakePhotoAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (!await ValidateCameraPermissionsAsync())
            {
                return;
            }

            IsRunning = true;

            ShowLoading();

            GlobalSettings.IsInForeground = true;
            string filePath = null;

            try
            {
                // A cancelled capture gives no file, which leaves filePath null, so the page stays
                // open.
                var file = await MediaPicker.CapturePhotoAsync();

                if (file != null && !string.IsNullOrEmpty(file.FullPath))
                {
                    // 80 is passed to OptimizeImageAsync as its second argument. The returned
                    // stream is then written out as a new file, and its path is kept.
                    var resizedImageStream = await imageService.OptimizeImageAsync(file.FullPath, 80);
                    filePath = await imageService.SaveByteArrayAsync(resizedImageStream.ToArray());
                }
            }
            catch (Exception exception)
            {
                Logger.Report(exception);
            }

            // This is also reached after an exception, since the catch only logs. Without a saved
            // path nothing navigates, and only the loading state is reset.
            if (!string.IsNullOrEmpty(filePath))
            {
                var parameters = new NavigationParameters
                {
                    {
                        "OpenPhotoTask",
                        new NavigationParameters
                        {
                            { "PeriodicTask", PeriodicTask },
                            { "CurrentPhotoIndex", 1 },
                            { "FilePathCollection", new List<string> { filePath } }
                        }
                    }
                };

                await NavigationService.TryNavigateModallyBackAsync(parameters, false);
            }

            HideLoading();

            IsRunning = false;
        }
    }
}
