namespace SOLVATIA.Mobile.Views.Popups {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BottomPopup : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        public BottomPopup(SOLVATIA.Mobile.Models.PopupParameters parameters) {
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
            this.MainButton.IsVisible = parameters.ButtonCommand != null;
        }
    }
}
