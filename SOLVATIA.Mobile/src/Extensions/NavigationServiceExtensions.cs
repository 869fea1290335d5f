using Prism;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Extensions
{
    /// <summary>
    /// Navigation that never throws at the caller: a failed navigation is reported to the logger
    /// and the caller goes on.
    /// </summary>
    public static class NavigationServiceExtensions
    {
        public static async Task TryNavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            Report(await navigationService.NavigateAsync(name, parameters), name);
        }

        /// <summary>
        /// Opens the page modally, by default wrapped in its own NavigationPage so that it can
        /// push further pages.
        /// </summary>
        public static async Task TryNavigateModallyAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool useModalNavigationPage = true)
        {
            var path = useModalNavigationPage ? $"{nameof(NavigationPage)}/{name}" : name;
            Report(await navigationService.NavigateAsync(path, parameters, useModalNavigation: true), path);
        }

        /// <summary>
        /// Closes the top modal page, together with the NavigationPage it was opened in, if any.
        /// The whole modal closes whatever the caller passes as useModalNavigationPage.
        /// </summary>
        public static async Task TryNavigateModallyBackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool useModalNavigationPage = true)
        {
            Report(await navigationService.GoBackAsync(parameters, useModalNavigation: true), "back");
        }

        public static async Task TryNavigateBackAsync(this INavigationService navigationService, INavigationParameters parameters = null)
        {
            Report(await navigationService.GoBackAsync(parameters), "back");
        }

        private static void Report(INavigationResult result, string path)
        {
            if (result.Success)
            {
                return;
            }

            PrismApplicationBase.Current.Container.Resolve<ILogger>()
                .Report(result.Exception ?? new InvalidOperationException($"Navigation to {path} failed"));
        }
    }
}
