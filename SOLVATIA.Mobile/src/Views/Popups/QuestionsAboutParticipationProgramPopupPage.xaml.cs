/*
 * Wires the popup's buttons: close and exit share one command that pops the top popup, while next
 * pops it and then pushes a ReasonPopupPage.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionsAboutParticipationProgramPopupPage
    {
        public QuestionsAboutParticipationProgramPopupPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates the named buttons; one AsyncCommand
            // instance serves both buttons.
            closeButton.Command = exitButton.Command = new AsyncCommand(CloseCommandAsync);
            nextButton.Command = new AsyncCommand(NextCommandAsync);
        }

        private async Task CloseCommandAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private async Task NextCommandAsync()
        {
            // Awaited first, so this popup is removed and the reason popup replaces it instead of
            // stacking on top.
            await PopupNavigation.Instance.PopAsync();

            var popup = new ReasonPopupPage();

            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
