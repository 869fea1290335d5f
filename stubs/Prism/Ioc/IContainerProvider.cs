// Stands in for Prism.Core: Prism.Ioc.IContainerProvider, IContainerRegistry and
// IContainerProviderExtensions.
using System;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolves registered services (and concrete types).
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    /// <summary>
    /// Registrations made in PrismApplicationBase.RegisterTypes.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>()
            where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>()
            where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>
        /// Makes the page reachable by navigation under name (its class name when null); its view
        /// model is found by convention.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>(string name = null)
            where TView : Page;

        /// <summary>
        /// Makes the page reachable by navigation under name (its class name when null) with
        /// TViewModel as its view model.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null)
            where TView : Page;
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider containerProvider)
        {
            return (T)containerProvider.Resolve(typeof(T));
        }
    }
}
