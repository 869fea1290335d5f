/*
 * Code-behind for a page that moves focus to its PinCode control when loaded and whenever the page
 * is tapped, then releases that focus when the page disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePinCodePage : ContentPage
    {
        public ChangePinCodePage()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, EventArgs e)
        {
            PinCode.Focus();
        }

        void OnPageTapped(object sender, EventArgs e)
        {
            PinCode.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unfocus only when focused, so leaving the page drops focus from PinCode.
            if (PinCode.IsFocused)
            {
                PinCode.Unfocus();
            }
        }
    }
}
