/*
 * Focuses the PinCode entry when a SHOW_KEYBOARD message arrives through the shared
 * MessagingService while the page is shown. The constructor subscribes first, OnDisappearing
 * unsubscribes and clears IsSubscribed, and OnAppearing subscribes again only when that flag is
 * false. Tapping the page also focuses the entry.
 */
using SOLVATIA.Mobile.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PinCode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinCodePage : ContentPage
    {
        /// <summary>
        /// Set true after the constructor subscribes and false on leaving, so OnAppearing can tell
        /// whether the handler is still registered.
        /// </summary>
        public bool IsSubscribed { get; private set; }

        public PinCodePage()
        {
            InitializeComponent();

            MessagingService.Instance.Subscribe(MessageConstants.SHOW_KEYBOARD, (messagingService) =>
            {
                // Focusing is moved onto the main thread, where UI controls must be touched.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    //Add a delay so there is no blank animation glitch 
                    await Task.Delay(400);
                    PinCode.Focus();
                });
            });

            IsSubscribed = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!IsSubscribed)
            {
                MessagingService.Instance.Subscribe(MessageConstants.SHOW_KEYBOARD, (messagingService) =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        PinCode.Focus();
                    });
                });
            }
        }

        protected override void OnDisappearing()
        {
            //Unsubscribe when user leaves the page
            MessagingService.Instance.Unsubscribe(MessageConstants.SHOW_KEYBOARD);
            IsSubscribed = false;
            base.OnDisappearing();

            // Drops focus from the entry as the page leaves.
            if (PinCode.IsFocused)
            {
                PinCode.Unfocus();
            }
        }

        private void OnPageTapped(object sender, EventArgs e)
        {
            PinCode.Focus();
        }
    }
}
