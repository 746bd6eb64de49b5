// Stand-in for the phone's screen and touch input. It starts the app as Android does (MainApplication,
// then MainActivity), prints what the screen shows and turns typed commands into touches:
//   show | tap NAME|TEXT | type NAME TEXT | done NAME | pick NAME N | item LIST N [NAME] | check LIST N
//   row GRID N longpress|start|end | tab N | back | accept | cancel | wait SECONDS
// Each command returns when the app is idle (or waits for an answer to an alert). Lists build their rows
// from their item templates, as the platform does.
using System.Collections;
using System.Reflection;
using DevExpress.Maui.Controls;
using DevExpress.Maui.DataGrid;
using DravoVo;
using Microsoft.Maui.Controls.Internals;

namespace PhoneStandIn;

public sealed class TouchScreen : IDisposable
{
    static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(60);
    MainActivity activity;
    Page lastPage;
    HashSet<string> lastPopups = new();

    public TouchScreen(Action<string> output = null)
    {
        if (output != null) Phone.Output = output;
    }

    public bool HasCrashed => Phone.Ui?.Crash != null;

    public Window Window => activity.Window;

    public Page CurrentPage => (Window.Page as NavigationPage)?.CurrentPage ?? Window.Page;

    /// <summary>Starts the app as Android does: the application, then the launcher activity.</summary>
    public void Start()
    {
        new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer).OnCreate();
        activity = new MainActivity();
        activity.OnCreate();
        Settle();
    }

    /// <summary>Runs one typed command.</summary>
    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith('#') || HasCrashed) return;
        Phone.Output("> " + line);
        var words = line.Split(' ', 2);
        var rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "accept":
                case "cancel":
                    if (Phone.PendingAlert == null) throw new DeviceException("no alert is on screen");
                    Phone.Answer(words[0] == "accept");
                    break;
                default:
                    if (Phone.PendingAlert != null && words[0] != "show") throw new DeviceException("an alert is on screen: accept or cancel");
                    Phone.Ui.Send(_ => Execute(words[0], rest), null);
                    break;
            }
        }
        catch (DeviceException ex)
        {
            Phone.Output("error: " + ex.Message);
        }
        catch (Exception ex) when (!HasCrashed)
        {
            // An exception thrown by the app's own handler ends the app, as on a phone.
            Phone.Ui.Fail(ex);
        }
        Settle();
    }

    void Settle()
    {
        if (HasCrashed) return;
        Phone.Ui.WaitIdle(() => Phone.PendingAlert != null, IdleTimeout);
        if (HasCrashed) return;
        Phone.Ui.Send(_ =>
        {
            var page = CurrentPage;
            if (page != lastPage) Phone.Output("page: " + page.Title);
            lastPage = page;
            var open = Popups(page).Where(p => p.IsOpen).Select(p => p.StyleId).ToHashSet();
            foreach (var name in lastPopups.Except(open)) Phone.Output($"popup: {name} closed");
            foreach (var name in open.Except(lastPopups)) Phone.Output($"popup: {name} open");
            lastPopups = open;
        }, null);
    }

    void Execute(string command, string rest)
    {
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "show":
                foreach (var line in Screen()) Phone.Output(line);
                break;
            case "tap":
                Tap(FindTappable(rest));
                break;
            case "type":
                var input = Find<InputView>(args[0]);
                input.Text = rest.Length > args[0].Length ? rest[args[0].Length..].Trim() : "";
                break;
            case "done":
                var field = Find<InputView>(rest);
                if (field is Entry entry) entry.SendCompleted();
                else if (field is Editor editor) editor.SendCompleted();
                break;
            case "pick":
                // SelectedIndex is set straight from the typed number, so "pick NAME -1" clears
                // the selection, which a person can't do from a real picker's list.
                Find<Picker>(args[0]).SelectedIndex = int.Parse(args[1]);
                break;
            case "item":
                var row = Row(FindList(args[0]), int.Parse(args[1]));
                Tap(args.Length > 2 ? Descendants(row).FirstOrDefault(e => e.StyleId == args[2]) ?? throw new DeviceException($"no {args[2]} in the row")
                    : Descendants(row).FirstOrDefault(IsTappable) ?? throw new DeviceException("nothing to tap in the row"));
                break;
            case "check":
                var box = Descendants(Row(FindList(args[0]), int.Parse(args[1]))).OfType<CheckBox>().FirstOrDefault()
                    ?? throw new DeviceException("no check box in the row");
                box.IsChecked = !box.IsChecked;
                break;
            case "row":
                var grid = Find<DataGridView>(args[0]);
                int n = int.Parse(args[1]);
                if (n < 0 || n >= grid.Rows.Count) throw new DeviceException($"no row {n}");
                switch (args[2])
                {
                    case "longpress": grid.PerformLongPress(n); break;
                    case "start": grid.PerformStartSwipe(n); break;
                    case "end": grid.PerformEndSwipe(n); break;
                    default: throw new DeviceException("row GRID N longpress|start|end");
                }
                break;
            case "tab":
                Descendants(CurrentPage).OfType<TabView>().FirstOrDefault()?.SetValue(TabView.SelectedItemIndexProperty, int.Parse(rest));
                break;
            case "back":
                // On Android, a back press that the root page doesn't handle closes the activity.
                // Here the app only prints that it is closed and keeps running, so later commands
                // still reach it.
                if (!((NavigationPage)Window.Page).SendBackButtonPressed() && Window.Page.Navigation.NavigationStack.Count == 1)
                    Phone.Output("back: the app is closed");
                break;
            default:
                throw new DeviceException("unknown command " + command);
        }
    }

    // ---- finding things on screen ----

    /// <summary>The popups of a page, open or not.</summary>
    static IEnumerable<DXPopup> Popups(Page page) => AllDescendants(page).OfType<DXPopup>();

    static IEnumerable<Element> AllDescendants(Element root)
    {
        foreach (var child in ((IElementController)root).LogicalChildren)
        {
            yield return child;
            foreach (var d in AllDescendants(child)) yield return d;
        }
    }

    /// <summary>The topmost open popup: its scrim covers the page and its toolbar.</summary>
    DXPopup OpenPopup => Popups(CurrentPage).LastOrDefault(p => p.IsOpen);

    /// <summary>What the user can reach: the topmost open popup, else the page's visible content.</summary>
    IEnumerable<Element> Reachable()
    {
        var popup = OpenPopup;
        return popup != null ? Descendants(popup.Content) : Descendants(CurrentPage);
    }

    /// <summary>What the user can reach, and the rows of the lists in it.</summary>
    IEnumerable<Element> ReachableWithRows() => Reachable().Concat(Reachable().SelectMany(RowsOf));

    /// <summary>The visible elements under root, popups left out (they are shown on their own).</summary>
    static IEnumerable<Element> Descendants(Element root)
    {
        if (root == null || (root is VisualElement v && !v.IsVisible) || root is DXPopup) yield break;
        yield return root;
        foreach (var child in Children(root))
            foreach (var d in Descendants(child)) yield return d;
    }

    static IEnumerable<Element> Children(Element e) => e switch
    {
        ContentPage p => new[] { p.Content },
        ItemsView or ListView => Enumerable.Empty<Element>(),
        Layout l => l.Children.OfType<Element>(),
        ContentView c => new[] { c.Content },
        ScrollView s => new[] { s.Content },
        Border b => new[] { b.Content as Element },
        _ => Enumerable.Empty<Element>(),
    };

    T Find<T>(string name) where T : class =>
        Reachable().FirstOrDefault(e => e is T && e.StyleId == name) as T ?? throw new DeviceException($"no {typeof(T).Name} {name} on screen");

    /// <summary>A CollectionView or ListView, also one inside another list's rows.</summary>
    Element FindList(string name) =>
        ReachableWithRows().FirstOrDefault(e => e is ItemsView or ListView && e.StyleId == name)
        ?? throw new DeviceException($"no list {name} on screen");

    IEnumerable<Element> RowsOf(Element e) => e is ItemsView or ListView
        ? Items(e).Cast<object>().Select((_, i) => Row(e, i)).SelectMany(Descendants) : Enumerable.Empty<Element>();

    Element FindTappable(string nameOrText)
    {
        var toolbar = OpenPopup != null ? null : CurrentPage.ToolbarItems.FirstOrDefault(t => t.StyleId == nameOrText || t.Text == nameOrText);
        if (toolbar != null) return toolbar;
        return ReachableWithRows().FirstOrDefault(e => IsTappable(e) && (e.StyleId == nameOrText || TextOf(e) == nameOrText))
            ?? throw new DeviceException($"nothing to tap named {nameOrText}");
    }

    static bool IsTappable(Element e) => e is Button or ImageButton || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

    /// <summary>
    /// A Button or ImageButton only gets SendClicked, without the Pressed and Released events that
    /// a real touch raises. Each TapGestureRecognizer fires once, whatever its
    /// NumberOfTapsRequired.
    /// </summary>
    static void Tap(Element e)
    {
        switch (e)
        {
            case MenuItem item:
                if (!item.IsEnabled) throw new DeviceException($"{item.Text} is disabled");
                ((IMenuItemController)item).Activate();
                break;
            case VisualElement v when !v.IsEnabled:
                throw new DeviceException($"{TextOf(e) ?? e.StyleId} is disabled");
            case Button b:
                b.SendClicked();
                break;
            case ImageButton ib:
                ib.SendClicked();
                break;
            case View view:
                var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;
                foreach (var g in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    send.Invoke(g, new object[] { view, null });
                break;
        }
    }

    // ---- lists: rows built from the item template ----

    static IList Items(Element list)
    {
        var source = list is ItemsView iv ? iv.ItemsSource : ((ListView)list).ItemsSource;
        return source?.Cast<object>().ToList() ?? new List<object>();
    }

    /// <summary>
    /// Each call builds a new view from the item template and binds it to the item, so "show",
    /// "item" and "check" each work on a new view. A real CollectionView or ListView keeps its
    /// realized rows, so here any state held only in a row view, and not passed to the item through
    /// a binding, is lost between commands.
    /// </summary>
    static Element Row(Element list, int index)
    {
        var items = Items(list);
        if (index < 0 || index >= items.Count) throw new DeviceException($"no row {index}");
        var item = items[index];
        var template = list is ItemsView iv ? iv.ItemTemplate : ((ListView)list).ItemTemplate;
        if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, list);
        var content = template.CreateContent();
        var view = content is ViewCell cell ? cell.View : (View)content;
        view.BindingContext = item;
        return view;
    }

    // ---- the screen as text ----

    /// <summary>The page title, toolbar, visible content and open popups, one line an element.</summary>
    public List<string> Screen()
    {
        var page = CurrentPage;
        var lines = new List<string> { $"== {page.Title} ==" };
        if (page.ToolbarItems.Count > 0)
            lines.Add("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => (t.Text ?? t.StyleId) + (t.IsEnabled ? "" : " (disabled)"))));
        Describe((page as ContentPage)?.Content, lines, "");
        foreach (var popup in Popups(page).Where(p => p.IsOpen))
        {
            lines.Add($"popup {popup.StyleId}:");
            Describe(popup.Content, lines, "  ");
        }
        if (Phone.PendingAlert is { } alert)
            lines.Add(alert.ToString());
        return lines;
    }

    void Describe(Element e, List<string> lines, string indent)
    {
        if (e == null || (e is VisualElement ve && !ve.IsVisible) || e is DXPopup) return;
        switch (e)
        {
            case ItemsView or ListView:
                var items = Items(e);
                lines.Add($"{indent}{e.StyleId}: {items.Count} rows");
                for (int i = 0; i < items.Count; i++)
                    lines.Add($"{indent}  {i}: {Line(Row(e, i), true)}");
                return;
            case TabView tabs:
                lines.Add(indent + "tabs: " + string.Join(" | ", tabs.HeaderViews.Select((h, i) => (i == tabs.SelectedItemIndex ? "*" : "") + Line(h, true))));
                Describe(tabs.SelectedItemView, lines, indent);
                return;
            case StackBase stack when stack is HorizontalStackLayout || (stack is StackLayout s && s.Orientation == StackOrientation.Horizontal):
                var line = Line(stack);
                if (line.Length > 0) lines.Add(indent + line);
                return;
        }
        var text = Describe(e);
        if (!string.IsNullOrEmpty(text)) lines.Add(indent + text);
        foreach (var child in Children(e)) Describe(child, lines, indent);
    }

    /// <summary>A row or header on one line: its texts joined, with background colours in braces if asked.</summary>
    static string Line(Element root, bool colours = false) => string.Join(" | ", Descendants(root).Select(e =>
    {
        var text = Describe(e);
        var colour = colours && e is Label or Layout && ((VisualElement)e).BackgroundColor is { } c ? $"{{{c.ToArgbHex()}}}" : null;
        return string.Join(" ", new[] { text, colour }.Where(t => !string.IsNullOrEmpty(t)));
    }).Where(t => t.Length > 0));

    static string TextOf(Element e) => e switch
    {
        Button b => b.Text,
        Label l => l.Text ?? l.FormattedText?.ToString(),
        MenuItem m => m.Text,
        _ => null,
    };

    static string Describe(Element e)
    {
        string Name(string fallback) => e.StyleId ?? fallback;
        string Flag(VisualElement v) => v.IsEnabled ? "" : " (disabled)";
        return e switch
        {
            Label l => TextOf(l)?.Replace("\n", " / "),
            Button b => $"[{b.Text}]{Flag(b)}",
            ImageButton ib => $"[picture]{Flag(ib)}",
            CheckBox box => box.IsChecked ? "[x]" : "[ ]",
            Entry entry => $"{Name(entry.Placeholder)}: [{(entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text)}]{Flag(entry)}",
            Editor editor => $"{Name(editor.Placeholder)}: [{editor.Text}]{Flag(editor)}",
            Picker picker => $"{Name(picker.Title)}: <{(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}> of {string.Join(", ", picker.Items)}{Flag(picker)}",
            ActivityIndicator a when a.IsRunning => "(loading)",
            _ => null,
        };
    }

    public void Dispose() => Phone.Ui?.Stop();
}

/// <summary>A touch that can't be made: nothing by that name on screen, a disabled control, ...</summary>
public sealed class DeviceException : Exception
{
    public DeviceException(string message) : base(message)
    {
    }
}
