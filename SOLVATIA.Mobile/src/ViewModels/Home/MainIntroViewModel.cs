/*
 * A view model exposing one async command property, BackToMainCommand, for its view to bind to.
 */
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Home
{
    public class MainIntroViewModel : ViewModelBase
    {
        public IAsyncCommand BackToMainCommand { get; }
    }
}
