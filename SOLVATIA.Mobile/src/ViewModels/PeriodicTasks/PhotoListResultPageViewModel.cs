/*
 * Lists the photos taken for a photo periodic task as thumbnails and sends them as a report.
 * Navigation in supplies the task and the full-size file paths. SourceItems keeps those paths, and
 * Items holds one thumbnail per path in the same order, so an index in Items also picks the
 * matching file. Tapping a thumbnail opens PhotoViewPage with the paths and a 1-based index, and
 * that page hands the edited list back here. Uploading checks the task on the server, uploads each
 * file, creates the report and sets the task's status, then closes with a success popup or opens
 * an error page that can retry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class PhotoListResultPageViewModel : ViewModelBase
    {
        private readonly IImageService imageService;

        public PeriodicTask PeriodicTask { get; private set; }

        public ObservableCollection<ImageSource> Items { get; }
        public ICollection<string> SourceItems { get; }

        public IAsyncCommand UploadPhotoCommand { get; }
        public IAsyncCommand<ImageSource> EditPhotoCommand { get; }

        public PhotoListResultPageViewModel(IImageService imageService) : base()
        {
            this.imageService = imageService;

            Items = new ObservableCollection<ImageSource>();
            SourceItems = new List<string>();

            UploadPhotoCommand = new AsyncCommand(UploadPhotoAsync);
            // The lambda only forwards the tapped ImageSource. A null tap is ignored inside
            // EditPhotoAsync.
            EditPhotoCommand = new AsyncCommand<ImageSource>(async x =>
            {
                await EditPhotoAsync(x);
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A report sent again from the failure page comes back here: this page closes too,
            // handing "PhotoSent" down the modal photo stack.
            if (parameters.ContainsKey("PhotoSent"))
            {
                // The incoming parameters are passed on unchanged, and nothing on this page is
                // reloaded.
                _ = NavigationService.TryNavigateModallyBackAsync(parameters, false);
                return;
            }

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
            }

            // Paths arrive on the first open and again when PhotoViewPage returns after an edit or
            // a delete. Either way the list is replaced, not merged.
            if (parameters.TryGetValue("FilePathCollection", out ICollection<string> navigatedSourceCollection))
            {
                SourceItems.ReplaceRange(navigatedSourceCollection);

                // When the last photo was deleted there is nothing to list, so this page closes as
                // well. A delete that leaves, for example, 2 of 3 paths falls through and rebuilds
                // the thumbnails.
                if (parameters.TryGetValue("IsPhotoDeleted", out bool isPhotoDeleted)
                    && isPhotoDeleted && !SourceItems.Any())
                {
                    _ = NavigationService.TryNavigateModallyBackAsync(null, false);

                    return;
                }

                // Fire-and-forget: the rebuild runs while navigation finishes, and its errors are
                // logged inside InitializeDataAsync.
                _ = InitializeDataAsync();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Each value is added only when it is absent, so parameters set by the navigating call
            // take precedence. The index written is Items.Count, which is the last photo in
            // 1-based terms; for example, 3 thumbnails give index 3.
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
                parameters.Add("CurrentPhotoIndex", Items.Count);
            }
        }

        /// <summary>
        /// Rebuilds Items by generating a thumbnail file for each path in SourceItems. If another
        /// command is running it returns without rebuilding. A failure on one path logs the
        /// exception and ends the loop, leaving thumbnails only for the paths before it.
        /// </summary>
        protected async Task InitializeDataAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            ShowLoading();

            try
            {
                // Cleared first so that a repeat visit does not append to the earlier thumbnails.
                Items.Clear();

                foreach (var sourceItem in SourceItems)
                {
                    var thumpnailFilePath = await imageService.GenerateTumbnailImageAsync(sourceItem);
                    Items.Add(ImageSource.FromFile(thumpnailFilePath));
                }
            }
            catch (Exception exception)
            {
                Logger.Report(exception);
            }
            finally
            {
                HideLoading();

                IsRunning = false;
            }
        }

        /// <summary>
        /// Refetches the task list from the server before sending, to confirm the task still exists
        /// and has not ended.
        /// </summary>
        protected async Task UploadPhotoAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                var periodicTasks = await ApiService.GetPeriodicTaskItemsAsync(false);

                var task = periodicTasks?.FirstOrDefault(x => x.Id == PeriodicTask.Id);

                if (task == null)
                {
                    await ShowErrorPageAsync();
                    return;
                }

                // EndDate is converted to local time before the comparison. A missing EndDate
                // becomes DateTime.MinValue and so counts as expired.
                if (task.EndDate.GetValueOrDefault().ToLocalTime() < DateTime.Now)
                {
                    await ShowTaskExpiredPopup();
                    return;
                }

                var urls = new List<string>();

                // Files are uploaded one at a time in list order, each under a new random .jpg
                // name, so the URL list keeps the photo order. The first empty URL aborts the
                // send, and no report is created from the URLs gathered so far.
                foreach (var filePath in SourceItems)
                {
                    using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (var sr = new System.IO.StreamReader(fs, Encoding.UTF8))
                    {
                        var photoName = $"{Guid.NewGuid()}.jpg";
                        var photoUrl = await ApiService.UploadFileToBlob(new BlobFileDto
                        {
                            File = sr.BaseStream,
                            Name = photoName,
                            IsPrivate = false
                        });

                        if (string.IsNullOrEmpty(photoUrl))
                        {
                            Logger.Log($"Empty Photo URL: PhotoName {photoName}, TaskId: {task.Id}");
                            await ShowErrorPageAsync();
                            return;
                        }

                        urls.Add(photoUrl);
                    }
                }

                // A false result from the report call is handled like an upload failure and shows
                // the error page.
                if (!await ApiService.CreatePhotoReportAsync(PeriodicTask.Id, urls))
                {
                    await ShowErrorPageAsync();
                    return;
                }

                // The status is set locally before the update call, and the update is given the new
                // status value.
                PeriodicTask.PeriodicStatus = PeriodicTaskStatusType.OnVerification;

                // The anonymous object carries only PeriodicStatus.
                await ApiService.UpdatePeriodicTaskAsync(PeriodicTask, new { PeriodicTask.PeriodicStatus });

                // This is reached only when every step succeeded. Any exception goes to the error
                // page instead.
                await ShowSuccessPageAsync();
            }
            catch (Exception exception)
            {
                Logger.Report(exception);
                await ShowErrorPageAsync();
            }
            finally
            {
                HideLoading();

                IsRunning = false;
            }
        }

        /// <summary>
        /// Opens PhotoViewPage for the tapped thumbnail with a 1-based index; for example, the
        /// first thumbnail gives IndexOf 0 + 1 = 1.
        /// </summary>
        protected async Task EditPhotoAsync(ImageSource selectedItem)
        {
            if (IsRunning || selectedItem == null)
            {
                return;
            }

            IsRunning = true;

            ShowLoading();

            var parameters = new NavigationParameters
            {
                { "PeriodicTask", PeriodicTask },
                { "FilePathCollection", SourceItems },
                { "CurrentPhotoIndex", Items.IndexOf(selectedItem) + 1 }
            };

            await NavigationService.TryNavigateModallyAsync("PhotoViewPage", parameters, false);

            HideLoading();

            IsRunning = false;
        }

        /// <summary>
        /// Closes this modal page with the popup settings nested under "PhotoSent". That is the
        /// same key this page's OnNavigatedTo forwards further down when it is reached from the
        /// failure page. The popup's button goes to the home tabs.
        /// </summary>
        protected async Task ShowSuccessPageAsync()
        {
            var popupParameters = new TwoButtonsPopupParameters
            {
                ImageSource = "ic_good_job_emoji.png",
                PageTitle = Translation.PhotoTaskTitle,
                ContentTitle = Translation.GoodJobTitle,
                ContentMessage = Translation.PhotoAcceptedMessage,
                MainButtonTitle = Translation.ThanksTitle,
                MainButtonCommand = new AsyncCommand(async () =>
                {
                    await NavigationService.TryNavigateAsync("/NavigationPage/TabbedHomePage?selectedTab=TabbedMainPage", null);
                })
            };

            var parameters = new NavigationParameters
            {
                {
                    "PhotoSent",
                    new NavigationParameters
                    {
                        { "TwoButtonsPopupParameters", popupParameters }
                    }
                }
            };

            await NavigationService.TryNavigateModallyBackAsync(parameters, false);
        }

        /// <summary>
        /// Opens PhotoSentPage over this page. Its retry button reruns UploadPhotoAsync on this
        /// view model, and its other button goes to the home tabs without sending.
        /// </summary>
        protected async Task ShowErrorPageAsync()
        {
            var popupParameters = new TwoButtonsPopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                PageTitle = Translation.PhotoTaskTitle,
                ContentTitle = Translation.ErrorSendPhotoTitle,
                ContentMessage = Translation.ErrorSendPhotoMessage,
                MainButtonTitle = Translation.TrySendAgainTitle,
                MainButtonCommand = new AsyncCommand(UploadPhotoAsync),
                SecondaryButtonTitle = Translation.NotSendTitle,
                SecondaryButtonCommand = new AsyncCommand(() => NavigationService.TryNavigateAsync("/NavigationPage/TabbedHomePage?selectedTab=TabbedMainPage", null))
            };

            var parameters = new NavigationParameters { { "TwoButtonsPopupParameters", popupParameters } };

            await NavigationService.TryNavigateModallyAsync("PhotoSentPage", parameters, false);
        }

        /// <summary>
        /// Pushes a bottom popup. Its button navigates to the home tabs first and only then pops
        /// the popup.
        /// </summary>
        protected async Task ShowTaskExpiredPopup()
        {
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_no_tasks_emoji.png",
                ContentTitle = Translation.TaskExpiredTitle,
                ContentMessage = Translation.TaskExpiredMessage,
                ButtonTitle = Translation.GoToTasksTitle,
                ButtonCommand = new Prism.Commands.DelegateCommand(async () =>
                {
                    await NavigationService.TryNavigateAsync("/NavigationPage/TabbedHomePage?selectedTab=TabbedMainPage", null);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                })
            });

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
        }
    }
}
