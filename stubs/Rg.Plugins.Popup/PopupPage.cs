// Stand-in for Rg.Plugins.Popup (Rg.Plugins.Popup.Pages.PopupPage): a page shown over the
// current one. Here it is a modal page; the phone host reports a tap on its background through
// SendBackgroundClick.
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A content page shown as an overlay by <see cref="PopupNavigation"/>.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        /// <summary>Whether a tap on the background closes the popup.</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>How the popup comes in and goes out.</summary>
        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A tap on the background: asks <see cref="OnBackgroundClicked"/>, and pops this popup
        /// when it answers true and this popup is on top.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked() && ModalPopupNavigation.TopModal() == this)
            {
                _ = PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>Called on a background tap; true closes the popup.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}
