// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.UI.Views.Options): the toast
// options the app's DialogService fills in.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>The text of a toast and its font.</summary>
    public class MessageOptions
    {
        public string Message { get; set; } = string.Empty;

        public Font Font { get; set; } = Font.Default;
    }

    /// <summary>What a toast shows and for how long.</summary>
    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; } = new MessageOptions();

        public TimeSpan Duration { get; set; } = TimeSpan.FromMilliseconds(3000);
    }
}
