/*
 * Receives latitude and longitude as strings, lets the user edit them through bound properties,
 * and returns them to the previous page. OnNavigatedTo copies each value only when its key is
 * present, so a missing key leaves that field as it was. ApplyGeolocationCommand then appends "01"
 * to both values and goes back with them.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Mobile.Interfaces;
using SOLVATIA.Mobile.Services;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Pos
{
    /// <summary>
    /// Lets the user enter coordinates by hand, which are then handed back to the pos search page.
    /// </summary>
    public class EditGeolocationViewModel : ViewModelBase
    {
        private string latitude;

        public string Latitude
        {
            get { return latitude; }
            set { SetProperty(ref latitude, value); }
        }

        private string longitude;

        public string Longitude
        {
            get { return longitude; }
            set { SetProperty(ref longitude, value); }
        }

        public IAsyncCommand ApplyGeolocationCommand { get; }

        #region --Constructors--

        public EditGeolocationViewModel()
        {
            ApplyGeolocationCommand = new AsyncCommand(ApplyGeolocationAsync);
        }

        #endregion

        #region --Overrides--

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // nameof(Latitude) is the string "Latitude", which is the same key FindPosViewModel
            // sends, so renaming the property would also change the key.
            if (parameters.TryGetValue<string>(nameof(Latitude), out var latitude))
            {
                Latitude = latitude;
            }

            if (parameters.TryGetValue<string>(nameof(Longitude), out var longitude))
            {
                Longitude = longitude;
            }
        }

        #endregion

        #region --ICommands--

        private async Task ApplyGeolocationAsync()
        {
            // When a value has no decimal separator, a comma is added first, so "50" becomes
            // "50,01" rather than "5001".
            string latitudeSeparator = Latitude.Contains('.') || Latitude.Contains(',') ? "" : ",";
            string longitudeSeparator = Longitude.Contains('.') || Longitude.Contains(',') ? "" : ",";

            // When a separator is already present, the digits go after the existing decimals, so
            // "50.12" becomes "50.1201". FindPosViewModel reads these keys and turns commas into
            // dots, so "50,01" parses as 50.01.
            var navigationParams = new NavigationParameters
            {
                { "Latitude", Latitude + latitudeSeparator + "01"},
                { "Longitude", Longitude + longitudeSeparator + "01"}
            };

            // The back navigation is not modal, so this page is expected to sit on the normal
            // navigation stack above the search page.
            await NavigationService.GoBackAsync(navigationParams);
        }

        #endregion
    }
}
