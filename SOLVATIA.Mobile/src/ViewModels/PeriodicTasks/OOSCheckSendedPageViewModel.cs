/*
 * Ends the out-of-stock check flow with a sent confirmation page. Its next command steps back once
 * with no parameters, and IsRunning stops repeated taps from stacking up navigations.
 */
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SOLVATIA.Mobile.Extensions;

namespace SOLVATIA.Mobile.ViewModels.PeriodicTasks
{
    public class OOSCheckSendedPageViewModel : ViewModelBase
    {
        public IAsyncCommand NextCommand { get; set; }

        public OOSCheckSendedPageViewModel() : base()
        {
            NextCommand = new AsyncCommand(NextAsync);
        }

        private async Task NextAsync()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;

            await NavigationService.TryNavigateBackAsync(null);

            IsRunning = false;
        }
    }
}
