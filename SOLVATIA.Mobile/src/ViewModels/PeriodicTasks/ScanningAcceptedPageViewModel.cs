/*
 * Drives the confirmation page shown after a code has been scanned for a periodic task. Caption,
 * message and icon default to a success text set in the constructor, and navigation parameters can
 * override them. Continuing steps back with an OpenScanningTask entry holding the task. Creating a
 * report sends every code stored in SQLite for the task and deletes those rows once the server
 * returns a report id. It then steps back with a ScanningSent entry. A failed report opens a popup
 * whose buttons retry it.
 */
#region References
using System;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Common.Dto;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views.Popups;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

#endregion References

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class ScanningAcceptedPageViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// These defaults are replaced in OnNavigatedTo only for keys that are present.
        /// </summary>
        public ScanningAcceptedPageViewModel()
        {
            Caption = Translation.GoodJobTitle;
            Message = Translation.QrCodeAddedToReportMessage;
            Icon = "ic_good_job_emoji.png";

            ContinueScanCommand = new AsyncCommand(ContinueAsync);
            CreateReportCommand = new AsyncCommand(CreateReportAsync);
        }

        #endregion Constructors

        #region Public Properties

        public string Icon
        {
            get => icon;
            set
            {
                SetProperty(ref icon, value);
            }
        }

        public string Caption
        {
            get => caption;
            set
            {
                SetProperty(ref caption, value);
            }
        }

        public string Message
        {
            get => message;
            set
            {
                SetProperty(ref message, value);
            }
        }

        public PeriodicTask PeriodicTask { get; private set; }

        public IAsyncCommand ContinueScanCommand { get; }

        public IAsyncCommand CreateReportCommand { get; }

        #endregion Public Properties

        #region Private Fields

        string icon;
        string caption;
        string message;

        #endregion Private Fields

        #region Protected Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
            }

            if (parameters.TryGetValue("Icon", out string icon))
            {
                Icon = icon;
            }

            if (parameters.TryGetValue("Caption", out string caption))
            {
                Caption = caption;
            }

            if (parameters.TryGetValue("Message", out string message))
            {
                Message = message;
            }
        }

        /// <summary>
        /// Adds the task only when the caller didn't supply one, and does so before
        /// base.OnNavigatedFrom runs, so the next page still receives it.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("PeriodicTask"))
            {
                parameters.Add("PeriodicTask", PeriodicTask);
            }

            base.OnNavigatedFrom(parameters);
        }

        protected async Task ContinueAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            var p = new NavigationParameters
            {
                { "OpenScanningTask", new NavigationParameters
                {
                    { "PeriodicTask", PeriodicTask },
                }}
            };

            await NavigationService.TryNavigateModallyBackAsync(p);
            IsRunning = false;
        }

        protected async Task CreateReportAsync()
        {
            // Without a task id there is nothing to query, so the call returns silently before
            // IsRunning is set.
            if (IsRunning || string.IsNullOrEmpty(PeriodicTask?.Id))
            {
                return;
            }
            IsRunning = true;
            ShowLoading();

            try
            {
                // Reads every stored QrCodeItem whose TaskId matches, which are the rows
                // ScanningPageViewModel inserts for each scan.
                var items = await SQLiteDatabaseService.Current.Table<QrCodeItem>()
                                       .Where(x => x.TaskId == PeriodicTask.Id)
                                       .ToListAsync();

                // With no stored codes no report is created and the page stays put; finally still
                // hides the loader.
                if (items == null || items.Count == 0)
                {
                    return;
                }

                var taskReportId = await ApiService.CreateQrCodeReportAsync(PeriodicTask.Id, items.Select(x => x.Code).ToList());

                // An empty report id counts as a failure; the rows stay in the database, so a
                // retry sends the same codes.
                if (string.IsNullOrEmpty(taskReportId))
                {
                    await ShowFailedPopupAsync();
                    return;
                }

                // Rows are deleted one at a time, and only after the server has returned a report
                // id.
                foreach (var item in items)
                {
                    await SQLiteDatabaseService.Current.DeleteAsync<QrCodeItem>(item);
                }

                // The previous page receives the task and the report id nested under ScanningSent.
                var p = new NavigationParameters
                {
                    { "ScanningSent", new NavigationParameters
                    {
                        { "PeriodicTask", PeriodicTask },
                        { "TaskReportId", taskReportId},
                    }},
                };

                await NavigationService.TryNavigateModallyBackAsync(p);
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
                await ShowFailedPopupAsync();
            }
            finally
            {
                HideLoading();
                IsRunning = false;
            }
        }
        #endregion Protected Methods

        private async Task ShowFailedPopupAsync()
        {
            // The same command serves the button and the popup's close action, so dismissing the
            // popup also retries: it pops the popup and calls CreateReportAsync, which reads the
            // codes anew. The popup is pushed while IsRunning is still true, but a retry runs only
            // after a tap, by which time finally has cleared it.
            var closeCommand = new DelegateCommand(async () =>
            {
                await PopupNavigation.Instance.PopAsync();
                await CreateReportAsync();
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
    }
}
