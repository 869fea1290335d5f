// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Extensions.ToastExtensions):
// shows a toast. Off the phone the toast is announced through ToastShown (the phone host prints
// it) and the returned task completes once the toast's duration has passed.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ToastExtensions
    {
        /// <summary>Raised with the message text of each toast shown.</summary>
        public static event Action<string> ToastShown;

        public static Task DisplayToastAsync(this VisualElement element, ToastOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            ToastShown?.Invoke(options.MessageOptions?.Message ?? string.Empty);
            return options.Duration > TimeSpan.Zero ? Task.Delay(options.Duration) : Task.CompletedTask;
        }
    }
}
