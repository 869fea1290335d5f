/*
 * Keeps input focus on the PinCode control while the page is shown: it requests focus on load and
 * on each page tap, and releases it when the page disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PinCode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewPinCodePage : ContentPage
    {
        public NewPinCodePage()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, System.EventArgs e)
        {
            PinCode.Focus();
        }

        private void OnPageTapped(object sender, System.EventArgs e)
        {
            PinCode.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unfocus is called only when the control holds focus, so nothing stays focused after
            // the page is hidden.
            if (PinCode.IsFocused)
            {
                PinCode.Unfocus();
            }
        }
    }
}
