using SOLVATIA.Mobile.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Intro
{
    /// <summary>
    /// Tells the user they are not at work; the main menu command closes the page and shows the
    /// home tabs under it.
    /// </summary>
    public class NotAtWorkViewModel : ViewModelBase
    {
        public IAsyncCommand MainMenuCommand { get; }

        public NotAtWorkViewModel()
        {
            MainMenuCommand = new AsyncCommand(() => NavigationService.TryNavigateBackAsync());
        }
    }
}
