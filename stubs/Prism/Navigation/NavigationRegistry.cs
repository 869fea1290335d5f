// Stands in for Prism.Forms: the page registrations made by RegisterForNavigation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    /// <summary>
    /// Names the app navigates to, with their page type and explicit view model type (or null).
    /// </summary>
    internal static class NavigationRegistry
    {
        private static readonly Dictionary<string, Type> Views = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        public static void Register(string name, Type viewType, Type viewModelType)
        {
            Views[name] = viewType;
            if (viewModelType != null)
            {
                ViewModels[viewType] = viewModelType;
            }
        }

        public static Type GetViewType(string name) => Views.TryGetValue(name, out var type) ? type : null;

        public static Type GetViewModelType(Type viewType) => ViewModels.TryGetValue(viewType, out var type) ? type : null;

        /// <summary>
        /// True when the page is what the name stands for: its registered type, or its class name.
        /// </summary>
        public static bool IsPageNamed(object page, string name)
        {
            if (page == null)
            {
                return false;
            }

            var viewType = GetViewType(name);
            return viewType != null ? viewType == page.GetType() : page.GetType().Name == name;
        }

        public static void Clear()
        {
            Views.Clear();
            ViewModels.Clear();
        }
    }
}
