// Stand-in for Rg.Plugins.Popup (Rg.Plugins.Popup.Services): the popup stack, kept on the
// application's modal navigation stack.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>Shows and hides popups.</summary>
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    /// <summary>Access to the one popup navigation.</summary>
    public static class PopupNavigation
    {
        static readonly Lazy<ModalPopupNavigation> instance = new Lazy<ModalPopupNavigation>(() => new ModalPopupNavigation());

        public static IPopupNavigation Instance => instance.Value;
    }

    /// <summary>Popups as modal pages of <c>Application.Current.MainPage</c>, without animation.</summary>
    sealed class ModalPopupNavigation : IPopupNavigation
    {
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            // The animate argument is ignored and the popup goes on the modal stack without
            // animation, unlike Rg.Plugins.Popup, which honours animate and keeps popups on its
            // own popup stack.
            return MainNavigation().PushModalAsync(page, false);
        }

        public Task PopAsync(bool animate = true)
        {
            if (!(TopModal() is PopupPage))
            {
                return Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"));
            }
            return MainNavigation().PopModalAsync(false);
        }

        internal static Page TopModal() => Application.Current?.MainPage?.Navigation.ModalStack.LastOrDefault();

        static INavigation MainNavigation() =>
            Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("There is no main page to show a popup on.");
    }
}
