// Stands in for the phone's renderer (the Xamarin.Forms Android/iOS renderers): instead of drawing the
// visible elements it writes them as text lines, and it finds the element a tap, a typed text or a pick hits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>One shown line and what it stands for.</summary>
    sealed class Line
    {
        public string Text;
        public Element Element;
        public List<string> Names = new List<string>();
        public int Layer;
        public int? ItemNumber;
        public Action Select;
    }

    /// <summary>A list item made from an ItemTemplate.</summary>
    sealed class ItemRef
    {
        public Element List;
        public object Item;
        public int Index;
        public int Group = -1;
        public int InGroup;
        public Cell Cell;
        public Element Root;
    }

    /// <summary>The screen as lines: the page, then popup and alert layers on top.</summary>
    sealed class Screen
    {
        static readonly ConditionalWeakTable<Element, Dictionary<(object, DataTemplate), Element>> s_itemViews =
            new ConditionalWeakTable<Element, Dictionary<(object, DataTemplate), Element>>();
        static readonly ConditionalWeakTable<INotifyCollectionChanged, Element> s_watched =
            new ConditionalWeakTable<INotifyCollectionChanged, Element>();
        static readonly ConditionalWeakTable<ItemsView, StrongBox<object>> s_scrolledTo = new ConditionalWeakTable<ItemsView, StrongBox<object>>();

        public readonly List<Line> Lines = new List<Line>();
        public readonly Dictionary<Element, ItemRef> ItemRoots = new Dictionary<Element, ItemRef>();
        public readonly List<(ItemsView View, int Layer)> ItemsViews = new List<(ItemsView, int)>();
        public int TopLayer;
        int _layer;
        int _entries;
        int _items;
        readonly HashSet<Element> _seen = new HashSet<Element>();

        public static Screen Read(Phone phone)
        {
            var s = new Screen();
            var app = Application.Current;
            if (app?.MainPage == null)
            {
                s.Add("(no page)", null);
                return s;
            }
            s.Page(BasePage(app.MainPage, out var popups));
            if (popups.Count > 0)
            {
                var top = popups[popups.Count - 1];
                s._layer = 1;
                s._entries = 0;
                s.Add($"--- popup {top.GetType().Name} ---", null);
                s.Walk(top is ContentPage cp ? cp.Content : top);
            }
            var alert = phone.Alert;
            if (alert != null)
            {
                s._layer = 2;
                s.Add("--- alert ---", null);
                alert.Show(s);
            }
            s.TopLayer = s._layer;
            return s;
        }

        public string Text()
        {
            var b = new StringBuilder();
            foreach (var l in Lines.Where(x => x.Text != null))
            {
                b.Append(l.Text).Append('\n');
            }
            return b.ToString();
        }

        public Line Add(string text, Element element, params string[] names)
        {
            var line = new Line { Text = text, Element = element, Layer = _layer };
            foreach (var n in names)
            {
                if (!string.IsNullOrWhiteSpace(n))
                {
                    line.Names.Add(n.Trim());
                }
            }
            Lines.Add(line);
            return line;
        }

        /// <summary>The page under the popups (the last full-screen modal page, else the main page) and the popups above it, lowest first.</summary>
        public static Page BasePage(Page main, out List<Page> popups)
        {
            var basePage = main;
            popups = new List<Page>();
            foreach (var m in main.Navigation.ModalStack)
            {
                if (StandIns.IsPopup(m))
                {
                    popups.Add(m);
                }
                else
                {
                    basePage = m;
                    popups.Clear();
                }
            }
            return basePage;
        }

        /// <summary>A page and the current page of each container in it, outermost first.</summary>
        public static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (var p = page; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(p);
            }
            return chain;
        }

        void Page(Page page)
        {
            var chain = Chain(page);
            var current = chain[chain.Count - 1];
            Add($"=== {current.Title} ({current.GetType().Name}) ===", null);
            foreach (var tp in chain.OfType<TabbedPage>())
            {
                var tabs = new StringBuilder("tabs:");
                foreach (var child in tp.Children)
                {
                    var title = TabTitle(child);
                    tabs.Append(child == tp.CurrentPage ? $" [*{title}*]" : $" [{title}]");
                }
                Add(tabs.ToString(), tp);
                foreach (var child in tp.Children)
                {
                    var tabbed = tp;
                    var c = child;
                    var line = new Line { Layer = _layer, Select = () => tabbed.CurrentPage = c };
                    line.Names.Add(TabTitle(child));
                    line.Names.Add(ImageName(child.IconImageSource));
                    line.Names.Add(child.AutomationId);
                    line.Names.RemoveAll(string.IsNullOrEmpty);
                    Lines.Add(line);
                }
            }
            var toolbar = chain.SelectMany(x => x.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                Add("toolbar: " + string.Join(" ", toolbar.Select(t => $"<{(string.IsNullOrEmpty(t.Text) ? ImageName(t.IconImageSource) : t.Text)}>")), null);
                foreach (var t in toolbar)
                {
                    var item = t;
                    var line = new Line { Layer = _layer, Select = () => ((IMenuItemController)item).Activate() };
                    line.Names.AddRange(new[] { t.Text, t.AutomationId, ImageName(t.IconImageSource) }.Where(n => !string.IsNullOrEmpty(n)));
                    Lines.Add(line);
                }
            }
            Walk(NavigationPage.GetTitleView(current));
            if (current is ContentPage content)
            {
                Walk(content.Content);
            }
        }

        static string TabTitle(Page child)
        {
            if (!string.IsNullOrEmpty(child.Title))
            {
                return child.Title;
            }
            if (child is NavigationPage np && np.CurrentPage != null)
            {
                return TabTitle(np.CurrentPage);
            }
            return child.GetType().Name;
        }

        public static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource f:
                    return f.File;
                case UriImageSource u:
                    return u.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return source.GetType().Name;
            }
        }

        static string LabelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }
            // Unlike the Android and iOS renderers, which draw the spans of a formatted text with
            // their own fonts and colours and show HTML with its formatting, this stub keeps only
            // the plain text. Span styles are dropped, and HTML lines are joined with single
            // spaces.
            return label.TextType == TextType.Html ? string.Join(" ", HtmlText(label.Text)) : label.Text;
        }

        public void Walk(Element element)
        {
            if (element == null || !_seen.Add(element))
            {
                return;
            }
            if (element is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0))
            {
                return;
            }
            var view = element as View;
            string text;
            if (StandIns.Describe(element, out text))
            {
                Add(text, element, element.AutomationId);
                return;
            }
            switch (element)
            {
                case Label label:
                {
                    var t = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(t))
                    {
                        // a struck-through text shows between tildes
                        var line = Add(label.TextDecorations.HasFlag(TextDecorations.Strikethrough) ? $"~{t}~" : t, label, t, label.AutomationId);
                        if (label.FormattedText != null)
                        {
                            line.Names.AddRange(label.FormattedText.Spans.Select(s => s.Text).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
                        }
                    }
                    return;
                }
                case Button button:
                {
                    var t = string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text;
                    Add($"<{t}>{(button.IsEnabled ? "" : " (disabled)")}", button, button.Text, button.AutomationId, ImageName(button.ImageSource));
                    return;
                }
                case ImageButton imageButton:
                    Add($"<img {ImageName(imageButton.Source)}>{(imageButton.IsEnabled ? "" : " (disabled)")}", imageButton, ImageName(imageButton.Source), imageButton.AutomationId);
                    return;
                case Image image:
                    if (image.Source != null)
                    {
                        Add($"(img {ImageName(image.Source)})", image, ImageName(image.Source), image.AutomationId);
                    }
                    return;
                case Entry _:
                case Editor _:
                case SearchBar _:
                {
                    var input = (InputView)element;
                    _entries++;
                    var name = !string.IsNullOrEmpty(input.AutomationId) ? input.AutomationId : !string.IsNullOrEmpty(input.Placeholder) ? input.Placeholder : $"#{_entries}";
                    var value = input.Text ?? "";
                    if (input is Entry e && e.IsPassword)
                    {
                        value = new string('*', value.Length);
                    }
                    Add($"[entry {name}: {value}]{(input.IsEnabled && !input.IsReadOnly ? "" : " (read-only)")}", input, input.AutomationId, input.Placeholder, $"#{_entries}");
                    return;
                }
                case Picker picker:
                {
                    _entries++;
                    var name = !string.IsNullOrEmpty(picker.AutomationId) ? picker.AutomationId : !string.IsNullOrEmpty(picker.Title) ? picker.Title : $"#{_entries}";
                    // A phone shows a picker's options only in the dialog that opens on a tap.
                    // This stub lists every option on the picker's own line, numbered from 1.
                    var options = picker.Items.Select((x, i) => $"{i + 1}:{x}");
                    Add($"[picker {name}: {picker.SelectedItem ?? (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "")}] ({string.Join(", ", options)})", picker, picker.AutomationId, picker.Title, $"#{_entries}");
                    return;
                }
                // Unlike Xamarin.Forms, where DatePicker and TimePicker show their value through
                // their Format property ("d" and "t" by default), this stub ignores Format. It
                // always writes the date as yyyy-MM-dd and the time in the default TimeSpan form,
                // such as 13:45:00.
                case DatePicker date:
                    Add($"[date: {date.Date:yyyy-MM-dd}]", date, date.AutomationId, "date");
                    return;
                case TimePicker time:
                    Add($"[time: {time.Time}]", time, time.AutomationId);
                    return;
                case Switch sw:
                    Add($"[switch {(sw.IsToggled ? "on" : "off")}]", sw, sw.AutomationId, "switch");
                    return;
                case CheckBox box:
                    Add(box.IsChecked ? "[x]" : "[ ]", box, box.AutomationId, "checkbox");
                    return;
                case RadioButton radio:
                {
                    var t = radio.Content is View v ? null : radio.Content?.ToString();
                    Add($"({(radio.IsChecked ? "o" : " ")}) {t}", radio, t, radio.AutomationId, radio.Value?.ToString());
                    if (radio.Content is View content)
                    {
                        Walk(content);
                    }
                    return;
                }
                case WebView web:
                    switch (web.Source)
                    {
                        case UrlWebViewSource url:
                            // The cookies the app gave the web view for this address go with the page's request.
                            var cookies = Uri.TryCreate(url.Url, UriKind.Absolute, out var address) ? web.Cookies?.GetCookieHeader(address) : null;
                            Add($"{{web {url.Url}}}{(string.IsNullOrEmpty(cookies) ? "" : $" (cookie {cookies})")}", web, url.Url, web.AutomationId);
                            break;
                        // Unlike a real WebView, which lays out the HTML and runs its scripts,
                        // this stub keeps only the text. It gives one line for each break or
                        // closed block, and drops the contents of script and style elements.
                        case HtmlWebViewSource html:
                            Add("{web html}", web, web.AutomationId);
                            foreach (var l in HtmlText(html.Html))
                            {
                                Add(l, web, l);
                            }
                            break;
                        default:
                            Add("{web}", web, web.AutomationId);
                            break;
                    }
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Add("(busy)", busy);
                    }
                    return;
                case ProgressBar progress:
                    Add($"[progress {progress.Progress * 100:0}%]", progress);
                    return;
                // A phone draws an IndicatorView's dots and a BoxView's coloured rectangle. In
                // this stub they give no line at all.
                case IndicatorView _:
                case BoxView _:
                    return;
                case CarouselView carousel:
                    Carousel(carousel);
                    return;
                case ItemsView items:
                    Items(items);
                    return;
                case ListView list:
                    List(list);
                    return;
            }
            if (element is Layout<View> layout && BindableLayout.GetItemsSource(layout) != null)
            {
                foreach (var child in layout.Children)
                {
                    var start = Lines.Count;
                    Walk(child);
                    var c = child;
                    Number(start, c, () => { if (!Tapper.FireDown(c)) Tapper.TapUp(null, c, null); });
                }
                return;
            }
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is Grid grid)
            {
                children = grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList();
            }
            foreach (var child in children.ToList())
            {
                Walk(child);
            }
        }

        static IEnumerable<string> HtmlText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                yield break;
            }
            var text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/li|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            text = System.Net.WebUtility.HtmlDecode(text);
            foreach (var l in text.Split('\n'))
            {
                var t = Regex.Replace(l, @"\s+", " ").Trim();
                if (t.Length > 0)
                {
                    yield return t;
                }
            }
        }

        /// <summary>Numbers the lines added since start as one list item.</summary>
        void Number(int start, Element root, Action select, bool selected = false)
        {
            _items++;
            var number = _items;
            if (Lines.Count == start)
            {
                Add("", root);
            }
            for (int i = start; i < Lines.Count; i++)
            {
                var l = Lines[i];
                l.Text = i == start ? $"{number}){(selected ? "*" : "")} {l.Text}" : $"   {l.Text}";
                l.ItemNumber = number;
            }
            Lines[start].Select = select;
            Lines[start].Names.Add(number.ToString());
        }

        Element ItemView(Element list, object item, DataTemplate template)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, list);
            }
            if (template == null)
            {
                return null;
            }
            // The Android and iOS list renderers reuse a few cell views across the rows they
            // scroll through. This stub keeps one view for each item and template pair, held as
            // long as the list lives, so a view's state stays with its item.
            var cache = s_itemViews.GetOrCreateValue(list);
            if (!cache.TryGetValue((item, template), out var view))
            {
                view = (Element)template.CreateContent();
                view.BindingContext = item;
                view.Parent = list;
                cache[(item, template)] = view;
            }
            else if (view.BindingContext != item)
            {
                view.BindingContext = item;
            }
            return view;
        }

        /// <summary>Writes an item through its template; returns the view made for it (null when none was).</summary>
        Element Template(Element list, object item, DataTemplate template)
        {
            if (item is View v)
            {
                Walk(v);
                return null;
            }
            var view = ItemView(list, item, template);
            if (view == null)
            {
                if (item != null)
                {
                    Add(item.ToString(), list, item.ToString());
                }
                return null;
            }
            WalkCellOrView(view);
            return view;
        }

        void WalkCellOrView(Element view)
        {
            switch (view)
            {
                case ViewCell cell:
                    Walk(cell.View);
                    break;
                case TextCell text:
                    Add(text.Text ?? "", text, text.Text);
                    if (!string.IsNullOrEmpty(text.Detail))
                    {
                        Add(text.Detail, text, text.Detail);
                    }
                    break;
                case SwitchCell sw:
                    Add($"{sw.Text} [switch {(sw.On ? "on" : "off")}]", sw, sw.Text);
                    break;
                case EntryCell entry:
                    Add($"{entry.Label} [entry {entry.Placeholder}: {entry.Text}]", entry, entry.Label);
                    break;
                default:
                    Walk(view);
                    break;
            }
        }

        void HeaderOrFooter(Element list, object content, DataTemplate template)
        {
            if (content == null)
            {
                return;
            }
            if (content is View v)
            {
                // As the renderers do: a header or footer view is the list's logical child, so it takes the list's BindingContext.
                if (v.Parent == null && list is ItemsView itemsView)
                {
                    itemsView.AddLogicalChild(v);
                }
                Walk(v);
            }
            else if (template != null)
            {
                Template(list, content, template);
            }
            else
            {
                Add(content.ToString(), list, content.ToString());
            }
        }

        void Items(ItemsView items)
        {
            ItemsViews.Add((items, _layer));
            var structured = items as StructuredItemsView;
            if (structured != null)
            {
                HeaderOrFooter(items, structured.Header, structured.HeaderTemplate);
            }
            Watch(items);
            // Unlike the phone's renderers, which create cells only for the rows that fit on the
            // screen, this stub writes every item in the source, and List below does the same.
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var grouped = items as GroupableItemsView;
            var selectable = items as SelectableItemsView;
            if (source.Count == 0)
            {
                HeaderOrFooter(items, items.EmptyView, items.EmptyViewTemplate);
            }
            // The item the app last scrolled the list to (ScrollTo by item) is marked, as a phone would show it at the top.
            var scrolled = s_scrolledTo.GetValue(items, v =>
            {
                var box = new StrongBox<object>();
                v.ScrollToRequested += (sender, e) => box.Value = e.Item;
                return box;
            });
            int index = 0;
            void Item(object item, int group, int inGroup)
            {
                if (scrolled.Value != null && Equals(scrolled.Value, item))
                {
                    Add("(scrolled to here)", items);
                }
                var start = Lines.Count;
                var view = Template(items, item, items.ItemTemplate);
                var selected = selectable != null && (Equals(selectable.SelectedItem, item) || (selectable.SelectedItems?.Contains(item) ?? false));
                var root = Lines.Count > start ? view : null;
                var reference = new ItemRef { List = items, Item = item, Index = index++, Group = group, InGroup = inGroup, Root = root };
                if (root != null)
                {
                    ItemRoots[root] = reference;
                }
                Number(start, root, () => Tapper.SelectItem(reference), selected);
            }
            if (grouped != null && grouped.IsGrouped)
            {
                int g = 0;
                foreach (var group in source)
                {
                    if (grouped.GroupHeaderTemplate != null)
                    {
                        Template(items, group, grouped.GroupHeaderTemplate);
                    }
                    int i = 0;
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        Item(item, g, i++);
                    }
                    if (grouped.GroupFooterTemplate != null)
                    {
                        Template(items, group, grouped.GroupFooterTemplate);
                    }
                    g++;
                }
            }
            else
            {
                foreach (var item in source)
                {
                    Item(item, -1, 0);
                }
            }
            if (structured != null)
            {
                HeaderOrFooter(items, structured.Footer, structured.FooterTemplate);
            }
        }

        /// <summary>
        /// A renderer redraws the cell of a replaced item (even when the same object is put back),
        /// so the cached views of replaced items are dropped and made again from the template.
        /// </summary>
        static void Watch(ItemsView list)
        {
            if (list.ItemsSource is INotifyCollectionChanged source && !s_watched.TryGetValue(source, out _))
            {
                s_watched.Add(source, list);
                source.CollectionChanged += (sender, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Replace && s_itemViews.TryGetValue(list, out var cache))
                    {
                        // A replaced group is redrawn with its items.
                        var replaced = e.OldItems.Cast<object>().SelectMany(o => o is IEnumerable g && !(o is string) ? g.Cast<object>().Append(o) : new[] { o }).ToList();
                        foreach (var key in cache.Keys.Where(k => replaced.Contains(k.Item1)).ToList())
                        {
                            cache.Remove(key);
                        }
                    }
                };
            }
        }

        void Carousel(CarouselView carousel)
        {
            var source = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                HeaderOrFooter(carousel, carousel.EmptyView, carousel.EmptyViewTemplate);
                return;
            }
            // A renderer scrolls to the CurrentItem the view model sets, so that slide shows.
            var current = carousel.CurrentItem == null ? -1 : source.IndexOf(carousel.CurrentItem);
            var position = current >= 0 ? current : Math.Max(0, Math.Min(carousel.Position, source.Count - 1));
            Add($"[slide {position + 1}/{source.Count}]", carousel);
            var root = Template(carousel, source[position], carousel.ItemTemplate);
            if (root != null)
            {
                ItemRoots[root] = new ItemRef { List = carousel, Item = source[position], Index = position };
            }
            var c = carousel;
            for (int i = 0; i < source.Count; i++)
            {
                var n = i;
                var line = new Line { Element = carousel, Layer = _layer, ItemNumber = -1, Select = () => { c.Position = n; c.CurrentItem = source[n]; } };
                line.Names.Add($"slide {i + 1}");
                Lines.Add(line);
            }
        }

        void List(ListView list)
        {
            HeaderOrFooter(list, list.Header, list.HeaderTemplate);
            var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            void Item(object item, int group, int index)
            {
                var start = Lines.Count;
                Element view = ItemView(list, item, list.ItemTemplate);
                var reference = new ItemRef { List = list, Item = item, Index = index, Group = group, InGroup = index, Cell = view as Cell, Root = view };
                if (view == null)
                {
                    Add(item?.ToString() ?? "", list, item?.ToString());
                }
                else
                {
                    WalkCellOrView(view);
                    ItemRoots[view is ViewCell vc && vc.View != null ? vc.View : view] = reference;
                }
                Number(start, view, () => Tapper.SelectItem(reference), Equals(list.SelectedItem, item));
            }
            if (list.IsGroupingEnabled)
            {
                int g = 0;
                foreach (var group in source)
                {
                    if (list.GroupHeaderTemplate != null)
                    {
                        Template(list, group, list.GroupHeaderTemplate);
                    }
                    int i = 0;
                    foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    {
                        Item(item, g, i);
                        i++;
                    }
                    g++;
                }
            }
            else
            {
                int i = 0;
                foreach (var item in source)
                {
                    Item(item, -1, i);
                    i++;
                }
            }
            HeaderOrFooter(list, list.Footer, list.FooterTemplate);
        }
    }
}
