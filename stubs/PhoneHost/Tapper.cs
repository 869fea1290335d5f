// Stands in for the phone's touch screen (the Xamarin.Forms Android/iOS renderers' input side):
// taps, typing, picks, scrolling and the back button, sent to the elements the text screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PhoneHost
{
    static class Tapper
    {
        static IEnumerable<Line> Match(Screen s, string text, Func<Line, bool> filter)
        {
            var top = s.Lines.Where(l => l.Layer == s.TopLayer && filter(l)).ToList();
            text = text.Trim();
            var found = top.Where(l => l.Names.Any(n => n == text)).ToList();
            if (found.Count == 0)
            {
                found = top.Where(l => l.Names.Any(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase))).ToList();
            }
            if (found.Count == 0)
            {
                found = top.Where(l => l.Names.Any(n => n.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }
            return found;
        }

        /// <summary>Taps the first visible element named TEXT; returns a note when nothing could be tapped.</summary>
        public static string Tap(Screen s, string text)
        {
            var lines = Match(s, text, l => true).ToList();
            if (lines.Count == 0)
            {
                return $"[tap] '{text}': not on the screen";
            }
            foreach (var line in lines)
            {
                if (line.Element != null && Activate(s, line, text))
                {
                    return null;
                }
                if (line.Select != null)
                {
                    line.Select();
                    return null;
                }
            }
            return $"[tap] '{text}': nothing happens";
        }

        static bool Activate(Screen s, Line line, string text)
        {
            switch (line.Element)
            {
                case Button button:
                    if (button.IsEnabled)
                    {
                        button.SendClicked();
                    }
                    return true;
                case ImageButton imageButton:
                    if (imageButton.IsEnabled)
                    {
                        ((IButtonController)imageButton).SendClicked();
                    }
                    return true;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    return true;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return true;
                case RadioButton radio:
                    radio.IsChecked = true;
                    return true;
            }
            Span span = null;
            if (line.Element is Label label && label.FormattedText != null)
            {
                var t = text.Trim();
                span = label.FormattedText.Spans.FirstOrDefault(x => x.Text?.Trim() == t && x.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    ?? label.FormattedText.Spans.FirstOrDefault(x => x.Text != null && x.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0 && x.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            }
            return TapUp(s, line.Element, span);
        }

        /// <summary>Taps an element: its span's or nearest ancestor's tap gesture or TouchEffect command, or the list item it is in.</summary>
        public static bool TapUp(Screen s, Element element, Span span)
        {
            if (span != null)
            {
                foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    tap.SendTapped((View)element);
                }
                return true;
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (Fire(e))
                {
                    return true;
                }
                if (s != null && s.ItemRoots.TryGetValue(e, out var item))
                {
                    SelectItem(item);
                    return true;
                }
            }
            return false;
        }

        static bool Fire(Element e)
        {
            if (e is View v && !(v is Button) && !(v is ImageButton))
            {
                var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired <= 1)
                    ?? v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    if (v.IsEnabled)
                    {
                        tap.SendTapped(v);
                    }
                    return true;
                }
            }
            if (StandIns.TouchCommand(e, out var command, out var parameter))
            {
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
                return true;
            }
            return false;
        }

        public static bool FireDown(Element e)
        {
            if (e == null)
            {
                return false;
            }
            if (Fire(e))
            {
                return true;
            }
            return ((IElementController)e).LogicalChildren.Any(FireDown) || (e is ViewCell cell && FireDown(cell.View));
        }

        /// <summary>Selects a list item (or, where the list does not select, taps the item's own gesture).</summary>
        public static void SelectItem(ItemRef r)
        {
            switch (r.List)
            {
                case CarouselView carousel:
                    carousel.Position = r.Index;
                    return;
                case SelectableItemsView selectable:
                    if (selectable.SelectionMode == SelectionMode.Single)
                    {
                        selectable.SelectedItem = r.Item;
                    }
                    else if (selectable.SelectionMode == SelectionMode.Multiple)
                    {
                        var items = selectable.SelectedItems.ToList();
                        if (!items.Remove(r.Item))
                        {
                            items.Add(r.Item);
                        }
                        selectable.UpdateSelectedItems(items);
                    }
                    else
                    {
                        FireDown(ScreenRoot(r));
                    }
                    return;
                case ListView list:
                    var controller = (IListViewController)list;
                    if (r.Group >= 0)
                    {
                        controller.NotifyRowTapped(r.Group, r.InGroup, r.Cell);
                    }
                    else
                    {
                        controller.NotifyRowTapped(r.Index, r.Cell);
                    }
                    return;
                default:
                    FireDown(ScreenRoot(r));
                    return;
            }
        }

        static Element ScreenRoot(ItemRef r) => r.Cell is ViewCell vc ? vc.View : r.Root;

        /// <summary>Finds the entry named FIELD (the longest leading words that name one) and types the rest into it.</summary>
        public static string Type(Screen s, string rest)
        {
            var words = rest.Split(' ');
            var inputs = s.Lines.Where(l => l.Layer == s.TopLayer && (l.Element is InputView || l.Element is Picker || l.Element is DatePicker)).ToList();
            for (int n = words.Length; n >= 1; n--)
            {
                var field = string.Join(" ", words.Take(n));
                var value = string.Join(" ", words.Skip(n));
                var line = inputs.FirstOrDefault(l => l.Names.Any(x => x == field))
                    ?? inputs.FirstOrDefault(l => l.Names.Any(x => string.Equals(x, field, StringComparison.OrdinalIgnoreCase)));
                if (line == null)
                {
                    continue;
                }
                switch (line.Element)
                {
                    case Entry entry:
                        entry.Text = value;
                        entry.SendCompleted();
                        return null;
                    case Editor editor:
                        editor.Text = value;
                        editor.SendCompleted();
                        return null;
                    case SearchBar search:
                        search.Text = value;
                        ((ISearchBarController)search).OnSearchButtonPressed();
                        return null;
                    case Picker picker:
                        var index = picker.Items.IndexOf(value);
                        if (index < 0)
                        {
                            return $"[type] '{value}' is not an option of {field}";
                        }
                        picker.SelectedIndex = index;
                        return null;
                    case DatePicker date:
                        if (!DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day))
                        {
                            return $"[type] '{value}' is not a date (yyyy-MM-dd)";
                        }
                        date.Date = day;
                        return null;
                }
            }
            return $"[type] no entry named by '{rest}'";
        }

        /// <summary>Scrolls the visible lists to their end: each that asks for more items (RemainingItemsThreshold) gets them.</summary>
        public static string Scroll(Screen s)
        {
            var lists = s.ItemsViews.Where(l => l.Layer == s.TopLayer && l.View.RemainingItemsThreshold >= 0).Select(l => l.View).ToList();
            foreach (var list in lists)
            {
                list.SendRemainingItemsThresholdReached();
            }
            return lists.Count == 0 ? "[scroll] no list asks for more" : null;
        }

        /// <summary>Selects item N of the screen's numbered items, else option N of the first picker, else slide N.</summary>
        public static string Pick(Screen s, int n)
        {
            var item = s.Lines.FirstOrDefault(l => l.Layer == s.TopLayer && l.ItemNumber == n && l.Select != null);
            if (item != null)
            {
                item.Select();
                return null;
            }
            var picker = s.Lines.Where(l => l.Layer == s.TopLayer).Select(l => l.Element).OfType<Picker>().FirstOrDefault();
            if (picker != null)
            {
                if (n < 1 || n > picker.Items.Count)
                {
                    return $"[pick] the picker has no option {n}";
                }
                picker.SelectedIndex = n - 1;
                return null;
            }
            var slide = s.Lines.FirstOrDefault(l => l.Layer == s.TopLayer && l.Names.Contains($"slide {n}") && l.Select != null);
            if (slide != null)
            {
                slide.Select();
                return null;
            }
            return $"[pick] no item {n}";
        }
    }
}
