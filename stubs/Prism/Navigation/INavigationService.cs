// Stands in for Prism.Forms: Prism.Navigation.INavigationService, INavigationResult and the
// GoBackAsync/NavigateAsync overloads with useModalNavigation (INavigationServiceExtensions).
using System;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation bound to one page (or to the application when it has none).
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Overloads that choose modal navigation: useModalNavigation true pushes (or pops) modally,
    /// null lets the page's place decide.
    /// </summary>
    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return navigationService is PageNavigationService pageNavigation
                ? pageNavigation.GoBackAsync(parameters, useModalNavigation, animated)
                : navigationService.GoBackAsync(parameters);
        }

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            return navigationService is PageNavigationService pageNavigation
                ? pageNavigation.NavigateAsync(name, parameters, useModalNavigation, animated)
                : navigationService.NavigateAsync(name, parameters);
        }
    }
}
