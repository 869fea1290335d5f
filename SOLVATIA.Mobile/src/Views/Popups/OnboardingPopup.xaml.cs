/*
 * Fills a popup's button, icon and message from the given parameters, and wires the button to
 * their command or, if none is given, to closing the top popup.
 */
using SOLVATIA.Mobile.Models;
using Prism.Commands;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPopup : PopupPage
    {
        public OnboardingPopup(PopupParameters parameters)
        {
            // Must run first, because the named controls set below exist only after this call.
            InitializeComponent();

            CloseButton.Text = parameters.ButtonTitle;

            CloseButton.Command = parameters.CloseCommand ?? new DelegateCommand(() => PopupNavigation.Instance.PopAsync());
            MainIcon.Source = parameters.ImageSource;
            ContentLabel.Text = parameters.ContentMessage;
        }
    }
}
