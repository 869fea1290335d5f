// Stand-in for Acr.UserDialogs: the loading indicator the app's DialogService shows and hides.
// Off the phone the indicator is state that the phone host reads (LoadingTitle) and prints; no
// mask is drawn.
using System;

namespace Acr.UserDialogs
{
    /// <summary>How the page behind a dialog is masked.</summary>
    public enum MaskType
    {
        Black
    }

    /// <summary>The dialogs the app shows.</summary>
    public interface IUserDialogs
    {
        /// <summary>Shows the loading indicator with <paramref name="title"/> (replacing one already shown).</summary>
        void ShowLoading(string title, MaskType maskType);

        /// <summary>Hides the loading indicator, if shown.</summary>
        void HideLoading();

        /// <summary>Null while no loading indicator is shown, else its title ("" for none).</summary>
        string LoadingTitle { get; }
    }

    /// <summary>Access to the one <see cref="IUserDialogs"/>.</summary>
    public static class UserDialogs
    {
        static readonly Lazy<IUserDialogs> instance = new Lazy<IUserDialogs>(() => new LoadingUserDialogs());

        public static IUserDialogs Instance => instance.Value;
    }

    sealed class LoadingUserDialogs : IUserDialogs
    {
        volatile string loadingTitle;

        public string LoadingTitle => loadingTitle;

        public void ShowLoading(string title, MaskType maskType) => loadingTitle = title ?? string.Empty;

        public void HideLoading() => loadingTitle = null;
    }
}
