// Stand-in for Acr.UserDialogs: the loading indicator the app's DialogService shows and hides.
// Off the phone the indicator is state that the phone host reads (LoadingTitle) and prints.
using System;

namespace Acr.UserDialogs
{
    /// <summary>How the page behind a dialog is masked.</summary>
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    /// <summary>A shown progress (loading) dialog.</summary>
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    /// <summary>The dialogs the app shows.</summary>
    public interface IUserDialogs
    {
        /// <summary>Shows the loading indicator with <paramref name="title"/> (replacing one already shown).</summary>
        IProgressDialog ShowLoading(string title = null, MaskType? maskType = null);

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
        readonly object gate = new object();
        LoadingDialog current;

        public string LoadingTitle
        {
            get
            {
                lock (gate)
                {
                    return current != null && current.IsShowing ? current.Title ?? string.Empty : null;
                }
            }
        }

        public IProgressDialog ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (gate)
            {
                current?.Hide();
                current = new LoadingDialog(gate) { Title = title ?? string.Empty, MaskType = maskType ?? MaskType.Black };
                current.Show();
                return current;
            }
        }

        public void HideLoading()
        {
            lock (gate)
            {
                current?.Hide();
                current = null;
            }
        }
    }

    sealed class LoadingDialog : IProgressDialog
    {
        readonly object gate;
        string title;
        bool isShowing;

        public LoadingDialog(object gate)
        {
            this.gate = gate;
        }

        public MaskType MaskType { get; set; }

        public string Title
        {
            get { lock (gate) { return title; } }
            set { lock (gate) { title = value; } }
        }

        public bool IsShowing
        {
            get { lock (gate) { return isShowing; } }
        }

        public void Show()
        {
            lock (gate) { isShowing = true; }
        }

        public void Hide()
        {
            lock (gate) { isShowing = false; }
        }

        public void Dispose() => Hide();
    }
}
