/*
 * Shows news category cards sized from the main page's dimensions and opens the page for a chosen
 * category. The card size is computed once, in the constructor. Selecting a category checks
 * connectivity, then passes ForceRefresh true together with the category, which makes
 * NewsViewModel download fresh items on arrival.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.News
{
    public class InterestingViewModel : ViewModelBase
    {
        // Constants...
        private const double coefficientRelativeToScreenHeight = 0.25;

        // Fields...
        private string _interestingDescription;
        private double _cardHeight;
        private double _cardWidht;

        // Properties...
        public string InterestingDescription
        {
            get => _interestingDescription;
            set => SetProperty(ref _interestingDescription, value);
        }

        public double CardHeight
        {
            get => _cardHeight;
            set => SetProperty(ref _cardHeight, value);
        }

        public double CardWidth
        {
            get => _cardWidht;
            set => SetProperty(ref _cardWidht, value);
        }

        public List<NewsCategoryType> Items { get; }

        public IAsyncCommand<NewsCategoryType> SelectCommand { get; set; }

        // Constructor...
        public InterestingViewModel()
        {
            // A quarter of the main page height, e.g. 640 gives 160; read only here, so a later
            // resize does not change it.
            CardHeight = Application.Current.MainPage.Height * coefficientRelativeToScreenHeight;
            // Half the page width, which is already in device-independent units, e.g. 360 gives 180.
            CardWidth = Application.Current.MainPage.Width / 2;

            // Wraps SelectAsync so the view can pass the tapped category as the command parameter.
            SelectCommand = new AsyncCommand<NewsCategoryType>(x => SelectAsync(x));
        }

        // Methods...
        private async Task SelectAsync(NewsCategoryType newsItemType)
        {
            if (IsRunning)
            {
                return;
            }

            // Connectivity is checked before IsRunning is taken, so an offline tap leaves the flag
            // unset.
            if (!ValidateInternetConnection())
            {
                return;
            }

            IsRunning = true;

            var navigationParameters = new NavigationParameters
            {
                { ParameterNames.ForceRefresh, true },
                { ParameterNames.NewsCategoryType, newsItemType }
            };

            // The four text categories share the news page and are told apart by the
            // NewsCategoryType parameter; any other value navigates nowhere and only clears
            // IsRunning.
            switch (newsItemType)
            {
                case NewsCategoryType.News:
                case NewsCategoryType.SeasonalMenu:
                case NewsCategoryType.Legislation:
                case NewsCategoryType.Tips:
                    await NavigationService.TryNavigateModallyAsync(PageNames.NewsPage, navigationParameters);
                    break;

                case NewsCategoryType.Horoscope:
                    await NavigationService.TryNavigateModallyAsync(PageNames.HoroscopePage, navigationParameters);
                    break;

                case NewsCategoryType.Poster:
                    await NavigationService.TryNavigateModallyAsync(PageNames.CalendarPage, navigationParameters);
                    break;
            }

            IsRunning = false;
        }
    }
}
