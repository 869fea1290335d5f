/*
 * Shows a task result popup, filling its icon, title and two point counts from the given
 * parameters and wiring the close button to remove the topmost popup.
 */
using SOLVATIA.Mobile.Models;
using Prism.Commands;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskResultPopup
    {
        public TaskResultPopup(TaskResultPopupParameters parameters)
        {
            // Must run first, because CloseButton, MainIcon and the labels are only created once
            // the XAML loads.
            InitializeComponent();

            CloseButton.Command = new DelegateCommand(() =>
            {
                PopupNavigation.Instance.PopAsync();
            });

            MainIcon.Source = parameters.ImageSource;
            TitleLabel.Text = parameters.Title;
            ContactPoints.Text = parameters.ContactPoints.ToString();
            PosPoints.Text = parameters.PosPoints.ToString();
        }
    }
}
