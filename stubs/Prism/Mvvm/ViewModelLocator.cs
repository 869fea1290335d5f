// Stands in for Prism.Forms: Prism.Mvvm.ViewModelLocator (autowiring of view models).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// The attached property AutowireViewModel: when set to true the view gets a view model as
    /// BindingContext. The type comes from RegisterForNavigation&lt;TView, TViewModel&gt;, else by
    /// name: XPage finds XPageViewModel or XViewModel (first in the matching ViewModels namespace,
    /// then anywhere in the view's assembly). A view with no view model keeps its BindingContext.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        private static readonly Dictionary<Type, Type> ConventionCache = new Dictionary<Type, Type>();
        private static readonly ConditionalWeakTable<Page, object> HookedPages = new ConditionalWeakTable<Page, object>();

        [ThreadStatic]
        private static Stack<Page> _pagesBeingBuilt;

        /// <summary>
        /// The page whose view model is being built on this thread, or null. A navigation service
        /// resolved inside a view model's constructor is bound to it.
        /// </summary>
        public static Page PageBeingBuilt => _pagesBeingBuilt != null && _pagesBeingBuilt.Count > 0 ? _pagesBeingBuilt.Peek() : null;

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool autowire && autowire)
            {
                Autowire(bindable);
            }
        }

        /// <summary>
        /// Builds the view model for the view (through the application's container, so its
        /// services are injected) and sets it as BindingContext.
        /// </summary>
        internal static void Autowire(BindableObject view)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }

            var page = view as Page ?? FindPage(view as Element);
            if (_pagesBeingBuilt == null)
            {
                _pagesBeingBuilt = new Stack<Page>();
            }

            object viewModel;
            _pagesBeingBuilt.Push(page);
            try
            {
                var container = PrismApplicationBase.Current?.Container;
                viewModel = container != null ? container.Resolve(viewModelType) : Activator.CreateInstance(viewModelType);
            }
            finally
            {
                _pagesBeingBuilt.Pop();
            }

            view.BindingContext = viewModel;
            if (view is Page viewPage && viewModel is IPageLifecycleAware lifecycleAware)
            {
                HookLifecycle(viewPage, lifecycleAware);
            }
        }

        /// <summary>
        /// Forwards the page's Appearing and Disappearing to its view model.
        /// </summary>
        private static void HookLifecycle(Page page, IPageLifecycleAware viewModel)
        {
            if (HookedPages.TryGetValue(page, out _))
            {
                return;
            }

            HookedPages.Add(page, viewModel);
            page.Appearing += (sender, e) => viewModel.OnAppearing();
            page.Disappearing += (sender, e) => viewModel.OnDisappearing();
        }

        internal static Type GetViewModelType(Type viewType)
        {
            var registered = NavigationRegistry.GetViewModelType(viewType);
            if (registered != null)
            {
                return registered;
            }

            lock (ConventionCache)
            {
                if (!ConventionCache.TryGetValue(viewType, out var found))
                {
                    found = FindByConvention(viewType);
                    ConventionCache[viewType] = found;
                }

                return found;
            }
        }

        private static Type FindByConvention(Type viewType)
        {
            var names = new List<string> { viewType.Name + "ViewModel" };
            if (viewType.Name.EndsWith("Page", StringComparison.Ordinal) && viewType.Name.Length > 4)
            {
                names.Add(viewType.Name.Substring(0, viewType.Name.Length - 4) + "ViewModel");
            }

            Type[] types;
            try
            {
                types = viewType.Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            var viewModelNamespace = (viewType.Namespace ?? string.Empty).Replace(".Views", ".ViewModels");
            foreach (var name in names)
            {
                var match = types.FirstOrDefault(t => t.Name == name && t.Namespace == viewModelNamespace && IsViewModel(t))
                    ?? types.FirstOrDefault(t => t.Name == name && IsViewModel(t));
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        private static bool IsViewModel(Type type) => type.IsClass && !type.IsAbstract && !typeof(BindableObject).IsAssignableFrom(type);

        private static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return element as Page;
        }
    }
}
