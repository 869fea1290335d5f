/*
 * Handles a barcode scanner page for a periodic task: each accepted scan is stored in SQLite as a
 * QrCodeItem row under the task id. The page then steps back with a ScanningCompleted entry
 * holding the task. Only QR and Data Matrix codes are accepted, and IsRunning drops scans that
 * arrive while one is being stored. A failed store opens a popup whose buttons close it and send a
 * SCANNING_RETRY message. A rule page can also be opened for the same task.
 */
#region References
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using SOLVATIA.Mobile.Localization;
using Prism.Commands;
using Rg.Plugins.Popup.Services;
using SOLVATIA.Mobile.Views.Popups;

#endregion References

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class ScanningPageViewModel : ViewModelBase
    {
        #region Constructors

        public ScanningPageViewModel()
        {
            // OnBarcodeScannedAsync checks results against this list and ignores other formats.
            AvailableBarcodeFormats = new List<BarcodeFormat>
            {
                BarcodeFormat.QR_CODE,
                BarcodeFormat.DATA_MATRIX
            };

            OnBarcodeScannedCommand = new AsyncCommand<Result>(async x => await OnBarcodeScannedAsync(x));
            OpenRuleCommand = new AsyncCommand(OpenRuleAsync);
        }

        #endregion Constructors

        #region Public Properties

        public PeriodicTask PeriodicTask { get; private set; }

        public List<BarcodeFormat> AvailableBarcodeFormats { get; }

        public IAsyncCommand<Result> OnBarcodeScannedCommand { get; }

        public IAsyncCommand OpenRuleCommand { get; }

        #endregion Public Properties

        #region Protected Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
            }
        }

        /// <summary>
        /// Passes the task to the page being navigated to unless the caller already set it.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("PeriodicTask"))
            {
                parameters.Add("PeriodicTask", PeriodicTask);
            }

            base.OnNavigatedFrom(parameters);
        }

        protected async Task OpenRuleAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            var p = new NavigationParameters
            {
                { "PeriodicTask", PeriodicTask }
            };

            await NavigationService.TryNavigateModallyAsync("ScanningRulePage", p);
            IsRunning = false;
        }

        protected async Task OnBarcodeScannedAsync(Result result)
        {
            // Results that arrive while one is being stored are dropped, as are null results and
            // unlisted formats.
            if (IsRunning || result == null || !AvailableBarcodeFormats.Contains(result.BarcodeFormat))
            {
                return;
            }

            try
            {
                IsRunning = true;
                ShowLoading();

                // Each row gets a new hyphenated GUID as its key. The scanned text and task id let
                // ScanningAcceptedPageViewModel find and send it later.
                var item = new QrCodeItem
                {
                    Id = Guid.NewGuid().ToString("D"),
                    Code = result.Text,
                    TaskId = PeriodicTask.Id
                };

                await SQLiteDatabaseService.Current.InsertAsync(item);

                // BeginInvokeOnMainThread queues the navigation and doesn't wait for it, so
                // finally hides the loader and clears IsRunning before the page has closed.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var p = new NavigationParameters
                    {
                        {
                            "ScanningCompleted", new NavigationParameters
                            {
                                { "PeriodicTask", PeriodicTask}
                            }
                        }
                    };

                    await NavigationService.TryNavigateModallyBackAsync(p);
                });
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                await ShowScanningFailedPopupAsync();
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }

        private async Task ShowScanningFailedPopupAsync()
        {
            // The button and the close action both pop the popup and send SCANNING_RETRY; this
            // view model does nothing further with the failed scan.
            var closeCommand = new DelegateCommand(async () =>
            {
                await PopupNavigation.Instance.PopAsync();

                MessagingService.Instance.SendMessage(MessageConstants.SCANNING_RETRY);
            });
            var popup = new BottomPopup(new PopupParameters
            {
                ImageSource = "ic_error_emoji.png",
                ContentTitle = Translation.OopsTitle,
                ContentMessage = Translation.QrScanningFailedMessage,
                ButtonTitle = Translation.TryAgainTitile,
                ButtonCommand = closeCommand,
                CloseCommand = closeCommand
            });

            await PopupNavigation.Instance.PushAsync(popup);
        }

        #endregion Protected Methods
    }
}
