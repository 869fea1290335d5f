using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Intro
{
    /// <summary>
    /// Exposes a main menu command that nothing in this class assigns.
    /// </summary>
    public class NotAtWorkViewModel : ViewModelBase
    {
        public IAsyncCommand MainMenuCommand { get; }
    }
}
