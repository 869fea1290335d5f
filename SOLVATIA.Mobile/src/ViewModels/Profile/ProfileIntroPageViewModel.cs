/*
 * Keeps the contact it receives through navigation and hands it back when the user leaves.
 * GoBackAsync wraps the contact under the "OpenEditProfile" key, and ProfilePageViewModel opens
 * ProfileEditDataPage when it receives that key. Contact is set only in OnNavigatedTo.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Profile
{
    public class ProfileIntroPageViewModel : ViewModelBase
    {
        public Contact Contact { get; private set; }

        public IAsyncCommand GoBackCommand { get; }

        public ProfileIntroPageViewModel() : base()
        {
            GoBackCommand = new AsyncCommand(GoBackAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without a Contact parameter the previous value stays, which is null on a fresh
            // instance.
            if (parameters.TryGetValue(nameof(Contact), out Contact contact))
            {
                Contact = contact;
            }
        }

        protected async Task GoBackAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            // The contact sits in its own nested parameter set, so the receiving page can pass
            // that set unchanged as the edit page's parameters.
            var p = new NavigationParameters
            {
                { "OpenEditProfile", new NavigationParameters { { nameof(Contact), Contact } } }
            };

            await NavigationService.TryNavigateModallyBackAsync(p, useModalNavigationPage: false);

            IsRunning = false;
        }
    }
}
