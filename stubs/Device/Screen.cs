// Stand-in for the phone's screen: draws the top page (dialog, popup, modal or navigation page) as text, a line for
// each thing, and keeps what each thing does when it is tapped or typed into.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace WarehouseDevice
{
    /// <summary>One thing on the screen: its drawn text, the words that find it, and what a tap or typing does.</summary>
    internal sealed class Spot
    {
        public string Line;
        public bool Inline;
        public int Row;
        public readonly List<string> Keys = new List<string>();
        public Action Tap;
        public Action<string> Type;
        public string Disabled;
    }

    internal sealed class Screen
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly MethodInfo GetContext = typeof(BindableObject).GetMethod("GetContext", Members);
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Rows = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        int _rows;

        public readonly List<Spot> Spots = new List<Spot>();

        /// <summary>A loading indicator, a running activity indicator or a refresh is on screen.</summary>
        public bool Busy;

        public PhoneDialog Dialog;

        /// <summary>The page shown (the current page of the top popup, modal or navigation page).</summary>
        public Page Page;

        /// <summary>Pulls the first list down to refresh it.</summary>
        public Action Pull;

        /// <summary>Draws what the phone shows now; call it on the UI thread.</summary>
        public static Screen Draw()
        {
            var screen = new Screen();
            try
            {
                screen.DrawTop();
            }
            catch (Exception e)
            {
                screen.Add("(the screen could not be drawn: " + e.Message + ")");
            }
            if (PhoneScreen.LoadingText != null)
            {
                screen.Busy = true;
                screen.Add("loading: " + PhoneScreen.LoadingText);
            }
            if (PhoneScreen.LastToast != null)
            {
                screen.Add("last toast: " + PhoneScreen.LastToast);
            }
            if (Android.Media.ToneGenerator.Played.Count > 0 || PhoneScreen.Vibrations > 0)
            {
                screen.Add($"alerts so far: {Android.Media.ToneGenerator.Played.Count} tones, {PhoneScreen.Vibrations} vibrations");
            }
            if (PhoneScreen.LastCrash != null)
            {
                screen.Add("crash: " + PhoneScreen.LastCrash.GetType().Name + ": " + PhoneScreen.LastCrash.Message);
            }
            return screen;
        }

        public string Text
        {
            get
            {
                var text = new StringBuilder();
                Spot last = null;
                foreach (var spot in Spots)
                {
                    if (last != null)
                    {
                        // Texts side by side are parted by a bar; buttons, fields and what follows "label:" by a space.
                        text.Append(!spot.Inline ? "\n" : last.Line.EndsWith(':') || last.Line.EndsWith('.') || "[<".Contains(last.Line[0]) || "[<".Contains(spot.Line[0]) ? " " : " | ");
                    }
                    text.Append(spot.Line).Append(spot.Disabled != null ? " (disabled)" : "");
                    last = spot;
                }
                return text.ToString();
            }
        }

        /// <summary>The spots a target names, best first: "3" is row 3, "3 text" a thing in row 3, else a text or name.</summary>
        public IEnumerable<Spot> Find(string target)
        {
            var row = 0;
            var words = target.Trim().Split(' ', 2);
            if (words.Length == 2 && int.TryParse(words[0], out row) && Spots.Any(s => s.Row == row))
            {
                target = words[1];
            }
            target = target.Trim();
            // A row's number before everything; whole words before parts of words; buttons and fields before the texts beside them.
            int Rank(Spot s) => (s.Line.TrimStart('*').StartsWith(target + ".") && target.All(char.IsDigit) ? -2 : 0) +
                (s.Keys.Any(k => string.Equals(k, target, StringComparison.OrdinalIgnoreCase)) ? 0 : s.Keys.Any(k => k.Contains(target, StringComparison.OrdinalIgnoreCase)) ? 2 : 4)
                + ("[<".Contains(s.Line[0]) ? 0 : 1);
            return Spots.Where(s => (row == 0 || s.Row == row) && Rank(s) < 4).OrderBy(Rank);
        }

        void DrawTop()
        {
            Dialog = PhoneScreen.TopDialog;
            if (Dialog != null)
            {
                Add("== " + (Dialog.Title ?? Dialog.Kind.ToString()) + " ==");
                if (!string.IsNullOrEmpty(Dialog.Message))
                {
                    Add(Dialog.Message);
                }
                var number = 0;
                foreach (var button in Dialog.Buttons)
                {
                    Add($"{++number}. [{button}]", button, number.ToString()).Tap = () => Dialog.Answer(button);
                }
                return;
            }
            var app = Application.Current;
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var chain = new List<Page>();
            for (var page = popup ?? app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
            }
            if (chain.Count == 0)
            {
                Add("(no page)");
                return;
            }
            Page = chain.Last();
            Name(chain.ToArray());
            var title = chain.Where(p => !(p.Parent is TabbedPage)).Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            Add("== " + (popup != null ? "popup: " : "") + (title ?? Page.GetType().Name) + " ==");
            var tools = chain.SelectMany(p => p.ToolbarItems).OrderBy(i => i.Order == ToolbarItemOrder.Secondary).ToList();
            if (tools.Count > 0)
            {
                Add("toolbar:");
            }
            foreach (var item in tools)
            {
                var name = NameOf(item, MenuItem.CommandProperty);
                var spot = Add(ButtonText(Glyphs(item.Text) ?? Glyphs((item.IconImageSource as FontImageSource)?.Glyph), name), item.Text, name, item.GetType().Name);
                spot.Inline = true;
                Enable(spot, item.IsEnabled, item.Text ?? name, ((IMenuItemController)item).Activate);
            }
            if (chain.OfType<TabbedPage>().LastOrDefault() is TabbedPage tabbed)
            {
                Add("tabs:");
                foreach (var tab in tabbed.Children)
                {
                    var label = string.IsNullOrEmpty(tab.Title) ? tab.GetType().Name : tab.Title;
                    var spot = Add(tab == tabbed.CurrentPage ? $"[*{label}*]" : $"[{label}]", label);
                    (spot.Inline, spot.Tap) = (true, () => tabbed.CurrentPage = tab);
                }
            }
            var menu = chain.OfType<MenuContainerPage>().LastOrDefault()?.SlideMenu;
            if (menu != null && menu.IsShown)
            {
                // The open side menu lies over the page: it is drawn (and searched) first.
                Add("-- menu --");
                Draw(menu, null, 0);
                Add("-- end of menu --");
            }
            Draw(Page, null, 0);
        }

        /// <summary>Draws an element and what it holds; tap is what a tap on it does when it has no action of its own.</summary>
        void Draw(Element element, Action tap, int row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            Name(element);
            tap = TapOf(element) ?? tap;
            Spot spot = null;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    // Icons (glyph-only labels) are drawn only when they are tapped themselves.
                    var tapped = TapOf(label) != null ? TapName(label) : null;
                    if (!string.IsNullOrWhiteSpace(text) && (tapped != null || text.Any(c => c < '\uE000' || c > '\uF8FF')))
                    {
                        spot = Add(tapped != null ? ButtonText(Glyphs(text), tapped) : Glyphs(text).Replace('\n', ' '), text, NameOf(label, Label.TextProperty), tapped);
                        spot.Tap = tap;
                    }
                    break;
                case Button button:
                    var caption = Glyphs(button.Text) ?? Glyphs((button.ImageSource as FontImageSource)?.Glyph);
                    var name = NameOf(button, Button.CommandProperty);
                    // A button without a caption or name is a cover over other views (see OverlayTap).
                    if (caption != null || _names.ContainsKey(button))
                    {
                        spot = Add(ButtonText(caption, name), button.Text, name);
                        Enable(spot, button.IsEnabled, caption ?? name, button.SendClicked);
                    }
                    break;
                case Entry entry:
                    spot = Input(entry, Entry.TextProperty, entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text, entry.Placeholder);
                    spot.Type = value => Enter(entry, Entry.TextProperty, value, entry.SendCompleted);
                    break;
                case SearchBar search:
                    spot = Input(search, SearchBar.TextProperty, search.Text, search.Placeholder);
                    spot.Line = "search " + spot.Line;
                    spot.Type = value => Enter(search, SearchBar.TextProperty, value, search.OnSearchButtonPressed);
                    break;
                case Switch toggle:
                    spot = Input(toggle, Switch.IsToggledProperty, toggle.IsToggled ? "on" : "off", null, false);
                    Enable(spot, toggle.IsEnabled, spot.Keys[0], () => Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled));
                    break;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    spot = Input(picker, Picker.SelectedItemProperty, selected, picker.Title);
                    // The picker's items are written into the line itself. On the phone they
                    // appear only in the picker's dialog once it is opened, and an item is chosen
                    // there by tapping it.
                    spot.Line = spot.Line.TrimEnd('>') + (picker.Items.Count <= 10 ? " (" + string.Join("|", picker.Items) + ")>" : $" ({picker.Items.Count} items)>");
                    spot.Type = value => Enter(picker, Picker.SelectedIndexProperty, Choose(picker.Items, value), null);
                    break;
                case DatePicker date:
                    spot = Input(date, DatePicker.DateProperty, date.Date.ToString("d"), null);
                    // The typed date is parsed with DateTime.Parse under the current culture, so
                    // text that does not parse throws a FormatException. On the phone the date
                    // comes from a calendar dialog, where no such text can be entered.
                    spot.Type = value => Enter(date, DatePicker.DateProperty, DateTime.Parse(value), null);
                    break;
                case TimePicker time:
                    spot = Input(time, TimePicker.TimeProperty, time.Time.ToString(@"hh\:mm"), null);
                    // The typed time goes through TimeSpan.Parse, so "7:30" becomes 07:30 and text
                    // that does not parse throws a FormatException. On the phone the time is set
                    // in a clock dialog.
                    spot.Type = value => Enter(time, TimePicker.TimeProperty, TimeSpan.Parse(value), null);
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Busy = true;
                        spot = Add("(busy)");
                    }
                    break;
                case Sharpnado.Tabs.TabHostView host:
                    Add("tabs:");
                    foreach (var tab in host.Tabs.Where(t => t.IsVisible))
                    {
                        var label = (tab as Sharpnado.Tabs.TabTextItem)?.Label ?? NameOf(tab, null);
                        var tabSpot = Add(host.Tabs.IndexOf(tab) == host.SelectedIndex ? $"[*{label}*]" : $"[{label}]", label);
                        (tabSpot.Inline, tabSpot.Tap) = (true, TapOf(tab));
                    }
                    return;
                case ListView list:
                    DrawList(list);
                    return;
                case ItemsView items:
                    DrawItems(items);
                    return;
                case TableView table:
                    DrawTable(table);
                    return;
                case SwipeView swipe:
                    Draw(swipe.Content, tap, row);
                    // Each swipe item is listed as a button next to the content, with no swipe
                    // needed to reach it. On the phone, swipe items stay hidden until the view is
                    // swiped.
                    foreach (var item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.SelectMany(i => i).OfType<SwipeItem>())
                    {
                        var swiped = Add($"[swipe {item.Text}]", item.Text);
                        (swiped.Inline, swiped.Row) = (row > 0, row);
                        Enable(swiped, item.IsEnabled, item.Text, item.OnInvoked);
                    }
                    return;
                case View view when TapOf(view) != null && !view.Descendants().Any(d => d is Button || d is InputView || d is ItemsView || d is ListView):
                    // A tappable view with only texts inside is one button.
                    var texts = view.Descendants().OfType<Label>().Where(l => Shown(l, view) && !string.IsNullOrWhiteSpace(l.Text)).Select(l => l.Text).ToList();
                    var words = texts.Where(t => Glyphs(t) == t).DefaultIfEmpty(texts.Select(Glyphs).FirstOrDefault()).Where(w => w != null).ToList();
                    var tapName = TapName(view);
                    spot = Add(ButtonText(string.Join(" ", words), tapName), tapName);
                    spot.Keys.AddRange(texts.Concat(words));
                    Enable(spot, view.IsEnabled, tapName, tap);
                    break;
                default:
                    if (element is RefreshView refresh)
                    {
                        // Because of ??=, Pull belongs to the first enabled refreshable view or
                        // list that is drawn. Later ones cannot be pulled from here, unlike on the
                        // phone where any of them can be. Pulling sets IsRefreshing from the
                        // renderer side, as the phone does once a pull ends.
                        Pull ??= refresh.IsEnabled ? () => Set(refresh, RefreshView.IsRefreshingProperty, true) : null;
                        if (refresh.IsRefreshing)
                        {
                            Busy = true;
                            Add("(refreshing)");
                        }
                    }
                    var children = ((IElementController)element).LogicalChildren.ToList();
                    if (element is Grid)
                    {
                        children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
                    }
                    // What a grid row or a horizontal stack holds is drawn on one line.
                    int? line = null;
                    foreach (var child in children)
                    {
                        var start = Spots.Count;
                        Draw(child, element is Grid ? OverlayTap(child) ?? tap : tap, row);
                        var childLine = element is Grid ? Grid.GetRow(child) : (element as StackLayout)?.Orientation == StackOrientation.Horizontal ? 0 : (int?)null;
                        if (Spots.Count > start)
                        {
                            Spots[start].Inline |= childLine != null && childLine == line;
                            line = childLine;
                        }
                    }
                    return;
            }
            if (spot != null)
            {
                (spot.Inline, spot.Row) = (row > 0, row);
            }
        }

        // A later child of a grid in the same cell lies over the child and takes its taps (e.g. a home tile's button).
        static Action OverlayTap(Element child)
        {
            var cover = ((Grid)child.Parent).Children.SkipWhile(c => c != child).Skip(1).LastOrDefault(c => c.IsVisible
                && Grid.GetRow(c) == Grid.GetRow(child) && Grid.GetColumn(c) == Grid.GetColumn(child) && (c is Button || TapOf(c) != null));
            return cover is Button button ? () => button.SendClicked() : cover != null ? TapOf(cover) : null;
        }

        static Action TapOf(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap
                ? () => tap.SendTapped(view)
                : null;

        // A tappable view's name: its own (or its Command's path, e.g. a side menu item's), else the path of its tap's command.
        string TapName(View view) =>
            NameOf(view, view.GetType().GetField("CommandProperty")?.GetValue(null) as BindableProperty) ?? NameOf(view.GestureRecognizers.OfType<TapGestureRecognizer>().First(), TapGestureRecognizer.CommandProperty);

        void DrawList(ListView list)
        {
            Pull ??= list.IsPullToRefreshEnabled ? list.BeginRefresh : null;
            if (list.IsRefreshing)
            {
                Busy = true;
                Add("(refreshing)");
            }
            ITemplatedItemsList<Cell> items = list.TemplatedItems;
            for (var g = 0; g < (list.IsGroupingEnabled ? items.Count : 1); g++)
            {
                var group = list.IsGroupingEnabled ? items.GetGroup(g) : items;
                if (list.IsGroupingEnabled)
                {
                    DrawHeader(group.HeaderContent, group.BindingContext);
                }
                for (var i = 0; i < group.Count; i++)
                {
                    var (cell, groupIndex, index) = (group[i], g, i);
                    DrawRow(cell, () => list.NotifyRowTapped(groupIndex, index, cell), Equals(list.SelectedItem, cell.BindingContext));
                }
            }
        }

        // A CollectionView makes its rows' views only when a renderer asks; the screen makes them from the templates.
        void DrawItems(ItemsView view)
        {
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0 && view.EmptyView is View empty)
            {
                empty.Parent ??= view;
                empty.BindingContext ??= view.BindingContext;
                Draw(empty, null, 0);
            }
            var old = Rows.GetOrCreateValue(view);
            var rows = new Dictionary<object, View>(ReferenceEqualityComparer.Instance);
            View Row(object item, DataTemplate template)
            {
                if (!old.TryGetValue(item, out var row))
                {
                    template = template is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : template;
                    row = template?.CreateContent() is object content ? content as View ?? ((ViewCell)content).View : new Label { Text = item?.ToString() };
                    row.BindingContext = item;
                    row.Parent = view;
                }
                return rows[item] = row;
            }
            var selectable = view as SelectableItemsView;
            var grouped = (view as GroupableItemsView)?.IsGrouped == true;
            foreach (var entry in source)
            {
                if (grouped)
                {
                    DrawHeader(Row(entry, ((GroupableItemsView)view).GroupHeaderTemplate), entry);
                }
                foreach (var item in grouped ? ((IEnumerable)entry).Cast<object>() : new[] { entry })
                {
                    // Only Single selection gives the numbered row line a tap. With Multiple, a
                    // tap on the phone adds or removes the item in SelectedItems, but here that
                    // line gets no tap. Only a gesture of the row's own view can still act.
                    var tap = selectable?.SelectionMode == SelectionMode.Single ? () => Set(selectable, SelectableItemsView.SelectedItemProperty, item) : (Action)null;
                    DrawRow(Row(item, view.ItemTemplate), tap, Equals(selectable?.SelectedItem, item));
                }
            }
            Rows.AddOrUpdate(view, rows);
        }

        void DrawTable(TableView table)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                if (!string.IsNullOrEmpty(model.GetSectionTitle(s)))
                {
                    Add("-- " + model.GetSectionTitle(s) + " --");
                }
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    var (cell, section, index, first) = (model.GetCell(s, r), s, r, Spots.Count);
                    DrawCell(cell, () => model.RowSelected(section, index), 0);
                    // A cell is one line; its caption names the inputs in it that have no name of their own.
                    var caption = Spots.Count > first && Spots[first].Type == null ? Spots[first].Keys.FirstOrDefault() : null;
                    foreach (var spot in Spots.Skip(first))
                    {
                        spot.Inline = spot != Spots[first];
                        if (caption != null && spot.Line.StartsWith('<'))
                        {
                            spot.Keys.Add(caption);
                            spot.Line = spot.Line.StartsWith("<" + cell.GetType().Name + ":") ? "<" + caption + spot.Line.Substring(cell.GetType().Name.Length + 1) : spot.Line;
                        }
                    }
                }
            }
        }

        void DrawHeader(object header, object group)
        {
            var first = Spots.Count;
            if (header is Cell cell)
            {
                DrawCell(cell, null, 0);
            }
            else
            {
                Draw((View)header, null, 0);
            }
            var text = string.Join(" ", Spots.Skip(first).Select(s => s.Line));
            Spots.RemoveRange(first, Spots.Count - first);
            Add("-- " + (text.Length > 0 ? text : group?.ToString()) + " --");
        }

        void DrawRow(object row, Action tap, bool selected)
        {
            var number = ++_rows;
            var spot = Add((selected ? "*" : "") + number + ".", number.ToString());
            (spot.Row, spot.Tap) = (number, tap);
            if (row is Cell cell)
            {
                DrawCell(cell, tap, number);
            }
            else
            {
                Draw((View)row, tap, number);
            }
        }

        void DrawCell(Cell cell, Action tap, int row)
        {
            tap = cell.IsEnabled ? tap : null;
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Draw(viewCell.View, tap, row);
            }
            else if (cell is TextCell text)
            {
                var spot = Add(text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " " + text.Detail), text.Text, text.Detail);
                (spot.Row, spot.Inline, spot.Tap) = (row, row > 0, tap);
            }
        }

        Spot Input(VisualElement input, BindableProperty property, string value, string placeholder, bool quote = true)
        {
            var name = NameOf(input, property) ?? placeholder ?? input.StyleId ?? AncestorName(input) ?? input.GetType().Name;
            var spot = Add($"<{name}: " + (string.IsNullOrEmpty(value) && placeholder != null ? $"({placeholder})>" : quote ? $"\"{value}\">" : value + ">"), name, placeholder, input.StyleId, BindingPath(input, property));
            spot.Disabled = input.IsEnabled ? null : name + " is disabled";
            return spot;
        }

        // As on the phone: the field takes the focus, the value is typed or picked, then Done clears the focus and sends Completed.
        static void Enter(VisualElement input, BindableProperty property, object value, Action done)
        {
            Set(input, VisualElement.IsFocusedPropertyKey, true);
            Set(input, property, value);
            Set(input, VisualElement.IsFocusedPropertyKey, false);
            done?.Invoke();
        }

        // As a renderer sets a value: one-way bindings stay.
        static void Set(BindableObject element, BindableProperty property, object value) =>
            ((IElementController)element).SetValueFromRenderer(property, value);

        static void Set(BindableObject element, BindablePropertyKey property, object value) =>
            ((IElementController)element).SetValueFromRenderer(property, value);

        /// <summary>
        /// A value matches an item by its text, ignoring case, or else by its position counted from
        /// 1. For example, "2" picks index 1 when no item's text is "2". A value that matches
        /// neither, such as "9" with three items, throws an InvalidOperationException; on the phone
        /// only listed items can be picked.
        /// </summary>
        static int Choose(IList<string> items, string value)
        {
            var index = items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && int.TryParse(value, out var number) && number >= 1 && number <= items.Count)
            {
                index = number - 1;
            }
            return index >= 0 ? index : throw new InvalidOperationException($"The picker has no item \"{value}\".");
        }

        static void Enable(Spot spot, bool enabled, string name, Action tap)
        {
            spot.Tap = tap;
            spot.Disabled = enabled || tap == null ? null : name + " is disabled";
        }

        Spot Add(string line, params string[] keys)
        {
            var spot = new Spot { Line = line };
            spot.Keys.AddRange(keys.Where(k => !string.IsNullOrWhiteSpace(k)).SelectMany(k => new[] { k.Trim(), Glyphs(k).Trim() }).Distinct());
            Spots.Add(spot);
            return spot;
        }

        // A button's caption; its name too when the caption is an icon.
        static string ButtonText(string caption, string name) =>
            "[" + (string.IsNullOrEmpty(caption) ? name : caption) + "]" + (string.IsNullOrEmpty(caption) || !caption.Contains('#') || name == null ? "" : " (" + name + ")");

        static bool Shown(Element element, Element top)
        {
            for (var e = element; e != null && e != top; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Icon-font glyphs (private use area) drawn as their code, e.g. "#F2F1"; null for no text.</summary>
        static string Glyphs(string text) =>
            string.IsNullOrEmpty(text) ? null : string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "#" + ((int)c).ToString("X4") : c.ToString()));

        // x:Names are the fields XAML generates in the pages and views of the app.
        void Name(params Element[] elements)
        {
            foreach (var element in elements)
            {
                for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Members | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(GeneratedCodeAttribute))))
                    {
                        if (field.GetValue(element) is object value && !_names.ContainsKey(value))
                        {
                            _names[value] = field.Name;
                        }
                    }
                }
            }
        }

        /// <summary>The element's x:Name, else the path its main property is bound to, else its type's name if it is the app's.</summary>
        string NameOf(BindableObject element, BindableProperty property) =>
            (_names.TryGetValue(element, out var name) ? name : null) ?? BindingPath(element, property)
            ?? (element.GetType().Assembly != typeof(Element).Assembly ? element.GetType().Name : null);

        /// <summary>The path of the binding on the property, unless it binds to another element (e.g. a control's own property).</summary>
        static string BindingPath(BindableObject element, BindableProperty property)
        {
            var context = property == null ? null : GetContext.Invoke(element, new object[] { property });
            switch (context?.GetType().GetField("Binding").GetValue(context))
            {
                case Binding plain when plain.Source == null && !string.IsNullOrEmpty(plain.Path) && plain.Path != ".":
                    return plain.Path;
                case BindingBase typed when typed.GetType().Name.StartsWith("TypedBinding") && typed.GetType().GetProperty("Source").GetValue(typed) == null:
                    // A compiled binding keeps the parts of its path in its handlers.
                    var handlers = ((IEnumerable)typed.GetType().GetField("_handlers", Members).GetValue(typed))?.Cast<object>() ?? Enumerable.Empty<object>();
                    var path = string.Join(".", handlers.Select(h => h.GetType().GetProperty("PropertyName").GetValue(h) as string).Where(p => !string.IsNullOrEmpty(p)));
                    return path.Length > 0 ? path : null;
            }
            return null;
        }

        // The nearest enclosing named view or control of the app's own (e.g. the quantity panel of a quantity field).
        string AncestorName(Element element)
        {
            for (var e = element.Parent; e != null && !(e is Page); e = e.Parent)
            {
                if (_names.TryGetValue(e, out var name) || e.GetType().Assembly != typeof(Element).Assembly && (name = e.GetType().Name) != null)
                {
                    return name;
                }
            }
            return null;
        }
    }
}
