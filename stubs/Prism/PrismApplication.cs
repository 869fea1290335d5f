// Stands in for Prism.Forms: Prism.PrismApplicationBase and Prism.PrismApplication.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>
    /// Application base: its constructor makes the container, runs RegisterTypes and then
    /// OnInitialized.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        private readonly UnityContainerExtension _containerExtension;

        protected PrismApplicationBase()
        {
            NavigationRegistry.Clear();
            _containerExtension = new UnityContainerExtension();
            NavigationService = new PageNavigationService(null);
            ModalPopped += (sender, e) => PageNavigationService.OnModalPopped(e.Modal);
            RegisterTypes(_containerExtension);
            OnInitialized();
        }

        /// <summary>
        /// The running application.
        /// </summary>
        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => _containerExtension;

        /// <summary>
        /// Navigation bound to the application: it replaces MainPage.
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
    }
}
