using System;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Effects
{
    /// <summary>
    /// Raises Loaded once the element that holds this effect has been built, e.g. to focus an
    /// entry when its page opens. No platform effect is registered for it, and Xamarin.Forms
    /// attaches effects only through a platform, so the effect raises Loaded itself: the
    /// constructor queues it on the main thread, and it runs after the XAML has added the effect
    /// to its element and the page constructor has returned.
    /// </summary>
    public class ViewLifecycleEffect : RoutingEffect
    {
        public event EventHandler Loaded;

        public ViewLifecycleEffect() : base("SOLVATIA.ViewLifecycleEffect")
        {
            Device.BeginInvokeOnMainThread(() => Loaded?.Invoke(Element ?? (object)this, EventArgs.Empty));
        }
    }
}
