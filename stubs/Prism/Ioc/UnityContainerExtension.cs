// Stands in for Prism.Unity.Forms: the container behind Prism, handing the work to the Unity package.
using System;
using Prism.Navigation;
using Prism.Mvvm;
using Unity;

namespace Prism.Ioc
{
    /// <summary>
    /// IContainerProvider and IContainerRegistry over a Unity container. INavigationService
    /// resolves to a navigation service bound to the page whose view model is being built (or to
    /// the application outside of that).
    /// </summary>
    public class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        public UnityContainerExtension()
        {
            Instance = new UnityContainer();
            Instance.RegisterInstance<IContainerProvider>(this);
            Instance.RegisterFactory<INavigationService>(c => new PageNavigationService(ViewModelLocator.PageBeingBuilt));
        }

        private IUnityContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public IContainerRegistry Register<TFrom, TTo>()
            where TTo : TFrom
        {
            Instance.RegisterType<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>()
            where TTo : TFrom
        {
            Instance.RegisterSingleton<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            Instance.RegisterInstance(instance);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null)
            where TView : Xamarin.Forms.Page
        {
            NavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView), null);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null)
            where TView : Xamarin.Forms.Page
        {
            NavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView), typeof(TViewModel));
            return this;
        }
    }
}
