/*
 * Shows a periodic task's web form: on arrival the task's WebformLink becomes Source, and
 * CompleteCommand navigates back.
 */
#region References
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;


#endregion References


namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class PloomPhoneViewModel : ViewModelBase
    {
        #region Constructors

        public PloomPhoneViewModel()
        {
            // Completing performs no upload or status change; it only returns to the previous
            // page.
            CompleteCommand = new AsyncCommand(() => NavigationService.TryNavigateBackAsync());
        }

        #endregion Constructors

        #region Protected Methods

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without a PeriodicTask parameter, Source keeps its previous value, which is null on
            // first arrival.
            if (parameters.TryGetValue("PeriodicTask", out PeriodicTask periodicTask))
            {
                PeriodicTask = periodicTask;
                Source = PeriodicTask.WebformLink;
            }
        }

        #endregion Protected Methods

        #region Public Properties

        public string Source
        {
            get => source;
            set
            {
                SetProperty(ref source, value);
            }
        }

        /// <summary>
        /// Unlike Source, setting this raises no change notification.
        /// </summary>
        public PeriodicTask PeriodicTask { get; set; }

        public IAsyncCommand CompleteCommand { get; }

        #endregion Public Properties

        #region Private Fields

        string source;

        #endregion Private Fields
    }
}
