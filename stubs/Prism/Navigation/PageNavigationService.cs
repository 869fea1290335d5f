// Stands in for Prism.Forms: Prism.Navigation.PageNavigationService (URI navigation over
// Xamarin.Forms pages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation bound to a page (or to the application when Page is null).
    /// <para>
    /// A URI is a list of registered names separated by '/', each with an optional query
    /// ("?a=1&amp;b=2"). A leading '/' (or an application-bound service) replaces MainPage and drops
    /// every page shown before. A segment after a NavigationPage is pushed inside it; other
    /// segments are pushed on the NavigationPage that hosts the previous page, or modally when
    /// there is none. The first segment of a relative URI is pushed on the NavigationPage hosting
    /// the bound page (modally when there is none, or when useModalNavigation is true).
    /// "selectedTab=X" selects the tab of a TabbedPage whose page (or NavigationPage root) is X.
    /// </para>
    /// <para>
    /// One parameters instance (query values added) goes to IInitialize.Initialize of the new
    /// pages' view models, then OnNavigatedFrom of the page left, then OnNavigatedTo of each new
    /// page (for a TabbedPage also its selected tab). Pages taken away get IDestructible.Destroy.
    /// </para>
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private const string SelectedTabKey = "selectedTab";

        private static readonly ConditionalWeakTable<TabbedPage, Page[]> HookedTabbedPages = new ConditionalWeakTable<TabbedPage, Page[]>();
        private static readonly ConditionalWeakTable<NavigationPage, object> HookedNavigationPages = new ConditionalWeakTable<NavigationPage, object>();
        private static readonly HashSet<Page> PagesPoppedHere = new HashSet<Page>();

        public PageNavigationService(Page page)
        {
            Page = page;
        }

        /// <summary>
        /// The page this service navigates from; null for the application.
        /// </summary>
        public Page Page { get; }

        #region INavigationService

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        #endregion INavigationService

        #region Go back

        /// <summary>
        /// Pops the bound page: from its NavigationPage when it is not that stack's root (and
        /// useModalNavigation is not true), else the top modal page when useModalNavigation is
        /// true or the page is shown modally.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var navigationParameters = parameters ?? new NavigationParameters();
                var page = Page ?? LastOf(VisibleChain(TopPage()));
                if (page == null)
                {
                    return Fail(new InvalidOperationException("There is no page to go back from."));
                }

                var host = FindHostNavigationPage(page);
                var canPopHost = host != null && host.Navigation.NavigationStack.Count > 1;
                var modal = useModalNavigation ?? (!canPopHost && IsModal(page));

                List<object> destroyed;
                if (modal)
                {
                    var modalStack = ModalStack();
                    if (modalStack.Count == 0)
                    {
                        return Fail(new InvalidOperationException("There is no modal page to go back from."));
                    }

                    var removed = modalStack[modalStack.Count - 1];
                    destroyed = Targets(AllPages(removed));
                    InvokeNavigatedFrom(Targets(VisibleChain(removed)), navigationParameters);
                    await PopAsync(removed, () => TopPage().Navigation.PopModalAsync(animated));
                    InvokeNavigatedTo(Targets(VisibleChain(TopPage())), navigationParameters);
                }
                else
                {
                    if (!canPopHost)
                    {
                        return Fail(new InvalidOperationException("There is no page to go back to."));
                    }

                    var removed = host.CurrentPage;
                    destroyed = Targets(AllPages(removed));
                    InvokeNavigatedFrom(Targets(VisibleChain(removed)), navigationParameters);
                    await PopAsync(removed, () => host.PopAsync(animated));
                    InvokeNavigatedTo(Targets(VisibleChain(host.CurrentPage)), navigationParameters);
                }

                Destroy(destroyed);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>
        /// Pops through Xamarin.Forms, marking the page so the pop is not taken for the system
        /// back button.
        /// </summary>
        private static async Task PopAsync(Page page, Func<Task> pop)
        {
            PagesPoppedHere.Add(page);
            try
            {
                await pop();
            }
            finally
            {
                PagesPoppedHere.Remove(page);
            }
        }

        /// <summary>
        /// A page popped outside this service (the system back button) is left like a GoBack
        /// with empty parameters: OnNavigatedFrom, OnNavigatedTo on the page shown, Destroy.
        /// </summary>
        private static void OnPoppedBySystem(Page popped, Page shown)
        {
            if (popped == null || PagesPoppedHere.Contains(popped) || IsPopup(popped))
            {
                return;
            }

            var parameters = new NavigationParameters();
            var destroyed = Targets(AllPages(popped));
            InvokeNavigatedFrom(Targets(VisibleChain(popped)), parameters);
            InvokeNavigatedTo(Targets(VisibleChain(shown)), parameters);
            Destroy(destroyed);
        }

        /// <summary>
        /// Called by the application when a modal page was popped.
        /// </summary>
        internal static void OnModalPopped(Page modal)
        {
            OnPoppedBySystem(modal, TopPage());
        }

        private static void HookNavigationPages(Page page)
        {
            foreach (var navigationPage in AllPages(page).OfType<NavigationPage>())
            {
                if (HookedNavigationPages.TryGetValue(navigationPage, out _))
                {
                    continue;
                }

                HookedNavigationPages.Add(navigationPage, null);
                navigationPage.Popped += (sender, e) => OnPoppedBySystem(e.Page, navigationPage.CurrentPage);
            }
        }

        #endregion Go back

        #region Navigate

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var navigationParameters = parameters ?? new NavigationParameters();
                var segments = ParseSegments(name);
                if (segments.Count == 0)
                {
                    return Fail(new ArgumentException($"Nothing to navigate to in '{name}'.", nameof(name)));
                }

                foreach (var segment in segments)
                {
                    foreach (var pair in segment.Query)
                    {
                        if (pair.Key != SelectedTabKey && !navigationParameters.ContainsKey(pair.Key))
                        {
                            navigationParameters.Add(pair.Key, pair.Value);
                        }
                    }
                }

                // Build every page first, so an unknown name leaves the screen as it was.
                var pages = new List<Page>();
                foreach (var segment in segments)
                {
                    var page = CreatePage(segment.Name);
                    if (page is TabbedPage tabbedPage && segment.Query.TryGetValue(SelectedTabKey, out var selectedTab))
                    {
                        SelectTab(tabbedPage, selectedTab);
                    }

                    HookTabbedPages(page);
                    HookNavigationPages(page);
                    pages.Add(page);
                }

                InvokeInitialize(Targets(pages.SelectMany(AllPages)), navigationParameters);

                var application = Application.Current;
                var absolute = name.StartsWith("/", StringComparison.Ordinal) || Page == null || application.MainPage == null;
                List<object> leaving;
                var destroyed = new List<object>();
                NavigationPage host;
                var index = 0;

                if (absolute)
                {
                    leaving = Targets(VisibleChain(TopPage()));
                    var oldModals = ModalStack().ToList();
                    destroyed = Targets(AllPages(application.MainPage).Concat(oldModals.Where(p => !IsPopup(p)).SelectMany(AllPages)));
                    foreach (var modalPage in Enumerable.Reverse(oldModals))
                    {
                        await PopAsync(modalPage, () => application.MainPage.Navigation.PopModalAsync(false));
                    }

                    index = await FillNavigationPageAsync(pages, 0);
                    application.MainPage = pages[0];
                    host = pages[0] as NavigationPage;

                    // Popups are not part of page navigation: they stay open over the new pages.
                    foreach (var popup in oldModals.Where(IsPopup))
                    {
                        await application.MainPage.Navigation.PushModalAsync(popup, false);
                    }
                }
                else
                {
                    host = useModalNavigation == true ? null : FindHostNavigationPage(Page);
                    leaving = Targets(VisibleChain(host != null ? host.CurrentPage : TopPage()));
                    index = -1;
                }

                for (var i = index + 1; i < pages.Count; i++)
                {
                    var page = pages[i];
                    var last = await FillNavigationPageAsync(pages, i);
                    if (host != null && !(page is NavigationPage))
                    {
                        await host.PushAsync(page, animated);
                    }
                    else
                    {
                        await TopPage().Navigation.PushModalAsync(page, animated);
                        host = null;
                    }

                    if (page is NavigationPage navigationPage)
                    {
                        host = navigationPage;
                    }

                    i = last;
                }

                foreach (var page in pages)
                {
                    ActivateTabs(page);
                }

                InvokeNavigatedFrom(leaving, navigationParameters);

                InvokeNavigatedTo(Targets(pages.SelectMany(p => p is NavigationPage ? new List<Page> { p } : VisibleChain(p))), navigationParameters);
                Destroy(destroyed);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>
        /// When pages[index] is an empty NavigationPage and a non-NavigationPage follows, pushes
        /// the follower as its root before the NavigationPage is shown. Returns the index of the
        /// last page used.
        /// </summary>
        private static async Task<int> FillNavigationPageAsync(List<Page> pages, int index)
        {
            if (pages[index] is NavigationPage navigationPage
                && navigationPage.Navigation.NavigationStack.Count == 0
                && index + 1 < pages.Count
                && !(pages[index + 1] is NavigationPage))
            {
                await navigationPage.PushAsync(pages[index + 1], false);
                return index + 1;
            }

            return index;
        }

        private static Page CreatePage(string name)
        {
            var viewType = NavigationRegistry.GetViewType(name)
                ?? throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");

            Page page;
            if (viewType.GetConstructor(Type.EmptyTypes) != null)
            {
                try
                {
                    page = (Page)Activator.CreateInstance(viewType);
                }
                catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            else
            {
                page = (Page)PrismApplicationBase.Current.Container.Resolve(viewType);
            }

            // Pages (and the tabs and roots they hold) without an AutowireViewModel value and
            // without a BindingContext of their own get their view model too.
            foreach (var child in AllPages(page))
            {
                if (!(child is NavigationPage) && ViewModelLocator.GetAutowireViewModel(child) == null && OwnViewModel(child) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(child, true);
                }
            }

            return page;
        }

        #endregion Navigate

        #region Tabs

        /// <summary>
        /// Selects the tab that is (or whose NavigationPage root is) the page named tabName,
        /// also inside a nested TabbedPage. A name that is not there is ignored.
        /// </summary>
        private static bool SelectTab(TabbedPage tabbedPage, string tabName)
        {
            foreach (var child in tabbedPage.Children)
            {
                var tabPage = child is NavigationPage navigationPage ? navigationPage.RootPage : child;
                if (NavigationRegistry.IsPageNamed(child, tabName) || NavigationRegistry.IsPageNamed(tabPage, tabName))
                {
                    tabbedPage.CurrentPage = child;
                    return true;
                }
            }

            foreach (var child in tabbedPage.Children)
            {
                var tabPage = child is NavigationPage navigationPage ? navigationPage.RootPage : child;
                if (tabPage is TabbedPage nested && SelectTab(nested, tabName))
                {
                    tabbedPage.CurrentPage = child;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Follows CurrentPage changes of every TabbedPage in the tree: the tab left becomes
        /// inactive, the tab selected active.
        /// </summary>
        private static void HookTabbedPages(Page page)
        {
            foreach (var tabbedPage in AllPages(page).OfType<TabbedPage>())
            {
                if (HookedTabbedPages.TryGetValue(tabbedPage, out _))
                {
                    continue;
                }

                var selected = new[] { tabbedPage.CurrentPage };
                HookedTabbedPages.Add(tabbedPage, selected);
                tabbedPage.CurrentPageChanged += (sender, e) =>
                {
                    var previous = selected[0];
                    selected[0] = tabbedPage.CurrentPage;
                    if (previous != null && previous != selected[0])
                    {
                        SetActive(previous, false);
                    }

                    if (selected[0] != null)
                    {
                        SetActive(selected[0], true);
                    }
                };
            }
        }

        /// <summary>
        /// Marks the selected tabs of a newly shown TabbedPage (also the root of a NavigationPage)
        /// active and the others inactive.
        /// </summary>
        private static void ActivateTabs(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                page = navigationPage.RootPage;
            }

            if (page is TabbedPage)
            {
                SetActive(page, true);
            }
        }

        /// <summary>
        /// Sets IsActive on the page and its view model; a NavigationPage passes it to its root,
        /// a TabbedPage to its selected tab (the other tabs become inactive).
        /// </summary>
        private static void SetActive(Page page, bool isActive)
        {
            if (page == null)
            {
                return;
            }

            if (page is IActiveAware activePage)
            {
                activePage.IsActive = isActive;
            }

            if (OwnViewModel(page) is IActiveAware activeViewModel && !ReferenceEquals(activeViewModel, page))
            {
                activeViewModel.IsActive = isActive;
            }

            if (page is NavigationPage navigationPage)
            {
                SetActive(navigationPage.RootPage, isActive);
            }
            else if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children.Where(c => c != tabbedPage.CurrentPage))
                {
                    SetActive(child, false);
                }

                SetActive(tabbedPage.CurrentPage, isActive);
            }
        }

        #endregion Tabs

        #region Page tree

        private static IReadOnlyList<Page> ModalStack()
        {
            return Application.Current?.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];
        }

        /// <summary>
        /// The top modal page (popups left aside), else MainPage.
        /// </summary>
        private static Page TopPage()
        {
            return ModalStack().LastOrDefault(p => !IsPopup(p)) ?? Application.Current?.MainPage;
        }

        private static Page LastOf(List<Page> pages) => pages.Count > 0 ? pages[pages.Count - 1] : null;

        /// <summary>
        /// The page and what it shows: a NavigationPage's current page, a TabbedPage's selected tab.
        /// </summary>
        private static List<Page> VisibleChain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                if (page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                }
                else if (page is TabbedPage tabbedPage)
                {
                    page = tabbedPage.CurrentPage;
                }
                else
                {
                    page = null;
                }
            }

            return chain;
        }

        /// <summary>
        /// The page and every page it holds (navigation stacks, tabs), depth first.
        /// </summary>
        private static IEnumerable<Page> AllPages(Page page)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;
            IEnumerable<Page> children = page is NavigationPage navigationPage
                ? navigationPage.Navigation.NavigationStack
                : page is TabbedPage tabbedPage ? tabbedPage.Children : Enumerable.Empty<Page>();
            foreach (var child in children.ToList())
            {
                foreach (var descendant in AllPages(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The NavigationPage that holds the page (walking up its parents), or null.
        /// </summary>
        private static NavigationPage FindHostNavigationPage(Page page)
        {
            for (var element = page?.Parent; element != null; element = element.Parent)
            {
                if (element is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the page is (or is held by) a page on the modal stack.
        /// </summary>
        private static bool IsModal(Page page)
        {
            Element root = page;
            while (root.Parent is Page parent)
            {
                root = parent;
            }

            return ModalStack().Contains(root);
        }

        /// <summary>
        /// Pages of the popup library are kept on the modal stack but are no navigation pages.
        /// </summary>
        private static bool IsPopup(Page page)
        {
            for (var type = page.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "Rg.Plugins.Popup.Pages.PopupPage")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The page's own view model: its BindingContext unless that is inherited from the parent.
        /// </summary>
        private static object OwnViewModel(Page page)
        {
            var bindingContext = page.BindingContext;
            if (bindingContext == null || (page.Parent is BindableObject parent && ReferenceEquals(parent.BindingContext, bindingContext)))
            {
                return null;
            }

            return bindingContext;
        }

        #endregion Page tree

        #region View model calls

        /// <summary>
        /// The pages and their own view models, each once, in order. Taken while the pages are
        /// still in place, because a removed page loses the parent its BindingContext came from.
        /// </summary>
        private static List<object> Targets(IEnumerable<Page> pages)
        {
            var targets = new List<object>();
            foreach (var page in pages.ToList())
            {
                if (!targets.Contains(page))
                {
                    targets.Add(page);
                }

                var viewModel = OwnViewModel(page);
                if (viewModel != null && !targets.Contains(viewModel))
                {
                    targets.Add(viewModel);
                }
            }

            return targets;
        }

        private static void InvokeInitialize(List<object> targets, INavigationParameters parameters)
        {
            foreach (var target in targets.OfType<IInitialize>())
            {
                target.Initialize(parameters);
            }
        }

        private static void InvokeNavigatedFrom(List<object> targets, INavigationParameters parameters)
        {
            foreach (var target in targets.OfType<INavigatedAware>())
            {
                target.OnNavigatedFrom(parameters);
            }
        }

        private static void InvokeNavigatedTo(List<object> targets, INavigationParameters parameters)
        {
            foreach (var target in targets.OfType<INavigatedAware>())
            {
                target.OnNavigatedTo(parameters);
            }
        }

        private static void Destroy(List<object> targets)
        {
            foreach (var target in targets.OfType<IDestructible>())
            {
                target.Destroy();
            }
        }

        #endregion View model calls

        #region URI

        private sealed class Segment
        {
            public string Name { get; set; }

            public Dictionary<string, string> Query { get; } = new Dictionary<string, string>();
        }

        /// <summary>
        /// Splits "/A/B?x=1/C" into A, B (x=1), C. A query may end with '/' before the next name.
        /// </summary>
        private static List<Segment> ParseSegments(string uri)
        {
            var segments = new List<Segment>();
            foreach (var part in (uri ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var queryStart = part.IndexOf('?');
                var segment = new Segment { Name = Uri.UnescapeDataString(queryStart < 0 ? part : part.Substring(0, queryStart)).Trim() };
                if (queryStart >= 0)
                {
                    foreach (var pair in new NavigationParameters(part.Substring(queryStart + 1)))
                    {
                        segment.Query[pair.Key] = (string)pair.Value;
                    }
                }

                if (segment.Name.Length > 0)
                {
                    segments.Add(segment);
                }
            }

            return segments;
        }

        private static INavigationResult Fail(Exception ex) => new NavigationResult { Success = false, Exception = ex };

        #endregion URI
    }
}
