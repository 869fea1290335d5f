/*
 * Keeps the out-of-stock check list scrolled to its first unavailable item. While the page is
 * visible it listens for a change message about item availability, moves to the main thread and
 * scrolls the collection view so that item sits at the top. The subscription opens in OnAppearing
 * and closes in OnDisappearing.
 */
namespace SOLVATIA.Mobile.Views
{
    using System;
    using System.Linq;
    using SOLVATIA.Mobile.Models;
    using SOLVATIA.Mobile.Services;
    using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OOSCheckPage : ContentPage
    {
        
        public OOSCheckPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe in OnDisappearing, so the page reacts only while it is
            // shown.
            MessagingService.Instance.Subscribe(MessageConstants.OOSCHECK_ISALLAVAILABLE_CHANGED,
            (messagingService =>
            {
                // The message may arrive off the UI thread, and scrolling must run on it.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ScrollToStart();
                });
            })
            );
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingService.Instance.Unsubscribe(MessageConstants.OOSCHECK_ISALLAVAILABLE_CHANGED);
        }

        protected void ScrollToStart()
        {
            var vm = BindingContext as OOSCheckPageViewModel;

            // Without the expected view model there are no items to search, so nothing scrolls.
            if (vm == null) return;

            // Items holds groups; SelectMany flattens them in order, so the first flagged item of
            // the earliest group wins.
            var itemToDisplay = vm.Items.SelectMany(x => x.ToList()).FirstOrDefault(x => x.IsUnvailable);

            // When every item is available the view keeps its current position.
            if (itemToDisplay != null)
            {
                collectionView.ScrollTo(itemToDisplay, position: ScrollToPosition.Start);
            }
        }
    }
}
