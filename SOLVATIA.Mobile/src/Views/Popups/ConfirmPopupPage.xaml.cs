/*
 * Shows a confirmation popup whose close button dismisses it by popping the top page off the popup
 * navigation stack.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPopupPage
    {
        public ConfirmPopupPage()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, because closeButton only exists once the XAML
            // has been loaded.
            closeButton.Command = new AsyncCommand(CloseAsync);
        }

        private async Task CloseAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
