// Stands in for Prism.Forms: the navigation lifecycle interfaces of Prism.Navigation.
namespace Prism.Navigation
{
    /// <summary>
    /// Called once on a new page's view model before its first OnNavigatedTo.
    /// </summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    /// <summary>
    /// OnNavigatedFrom goes to the page being left, OnNavigatedTo to the page shown; both get the
    /// same parameters instance.
    /// </summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>
    /// Called when the page is popped or removed from the app.
    /// </summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
