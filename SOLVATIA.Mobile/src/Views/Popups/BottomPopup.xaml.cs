/*
 * Builds a popup page from the values in a parameters object: an icon, a title, a message and an
 * optional main button. The close button pops the topmost popup unless the parameters supply their
 * own close command.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomPopup : PopupPage {
        
        public BottomPopup(SOLVATIA.Mobile.Models.PopupParameters parameters) {
            // This call must come first, because the named controls are not set until the XAML is
            // loaded.
            this.InitializeComponent();
            this.CloseWhenBackgroundIsClicked = parameters.CloseWhenBackgroundIsClicked;
            this.CloseButton.Command = parameters.CloseCommand ?? new Prism.Commands.DelegateCommand(() =>  {
                        _ = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    });
            this.MainIcon.Source = parameters.ImageSource;
            this.TitleLabel.Text = parameters.ContentTitle;
            this.ContentLabel.Text = parameters.ContentMessage;
            this.MainButton.Text = parameters.ButtonTitle;
            this.MainButton.Command = parameters.ButtonCommand;
            // The main button is hidden when no command is given, even if a button title is set.
            this.MainButton.IsVisible = parameters.ButtonCommand != null;
        }
    }
}
