// Stands in for Prism.Forms: Prism.AppModel.IPageLifecycleAware.
namespace Prism.AppModel
{
    /// <summary>
    /// Receives the page's Appearing and Disappearing events.
    /// </summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
