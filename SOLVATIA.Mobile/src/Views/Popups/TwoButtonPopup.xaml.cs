/*
 * Builds a popup page whose icon, texts and commands all come from a TwoButtonsPopupParameters
 * object, and runs an optional close command when the area outside the popup is tapped.
 */
using Prism.Commands;
using Rg.Plugins.Popup.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoButtonPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The parameters must not be null, since they are read without a check.
        /// </summary>
        public TwoButtonPopup(Models.TwoButtonsPopupParameters parameters)
        {
            InitializeComponent();

            // assign buttons click events
            CloseButton.Command = parameters.CloseCommand ?? new DelegateCommand(() => PopupNavigation.Instance.PopAsync());
            MainIcon.Source = parameters.ImageSource;
            TitleLabel.Text = parameters.ContentTitle;
            ContentLabel.Text = parameters.ContentMessage;
            MainButton.Text = parameters.MainButtonTitle;
            MainButton.Command = parameters.MainButtonCommand;
            SecondaryButton.Text = parameters.SecondaryButtonTitle;
            // The secondary command is attached through a tap gesture recognizer; each
            // construction adds one recognizer.
            SecondaryButton.GestureRecognizers.Add(new TapGestureRecognizer { Command = parameters.SecondaryButtonCommand });

            // Stored for later use, when the background is tapped.
            onCloseCommand = parameters.OnCloseCommand;
        }


        readonly ICommand onCloseCommand;

        protected override bool OnBackgroundClicked()
        {
            // A null command or a false CanExecute skips the close action, and the base handler
            // runs in every case.
            if(onCloseCommand?.CanExecute(null) == true)
            {
                onCloseCommand.Execute(null);
            }
            return base.OnBackgroundClicked();
        }
    }
}
