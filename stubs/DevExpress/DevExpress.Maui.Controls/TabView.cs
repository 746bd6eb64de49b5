// Stands in for DevExpress's TabView control (DevExpress.Maui.Controls), which is not available here.
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.Maui.Controls;

/// <summary>
/// Tabs generated from <see cref="ItemsSource"/>: a header panel with one header per item (built
/// from <see cref="ItemHeaderTemplate"/>, BindingContext = the item) above the selected item's
/// content (built from <see cref="ItemTemplate"/>, BindingContext = the selected item). While items
/// exist and <see cref="SelectedItemIndex"/> is out of range, the first item is selected, and the
/// new index goes back through a two-way binding.
/// </summary>
public class TabView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
        nameof(ItemsSource), typeof(IEnumerable), typeof(TabView), null,
        propertyChanged: (bindable, oldValue, newValue) =>
            ((TabView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static readonly BindableProperty SelectedItemIndexProperty = BindableProperty.Create(
        nameof(SelectedItemIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay,
        propertyChanged: (bindable, _, _) => ((TabView)bindable).ShowSelection());

    public static readonly BindableProperty ItemHeaderTemplateProperty = BindableProperty.Create(
        nameof(ItemHeaderTemplate), typeof(DataTemplate), typeof(TabView), null,
        propertyChanged: (bindable, _, _) => ((TabView)bindable).Rebuild());

    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
        nameof(ItemTemplate), typeof(DataTemplate), typeof(TabView), null,
        propertyChanged: (bindable, _, _) => ((TabView)bindable).Rebuild());

    readonly HorizontalStackLayout headerPanel = new();
    readonly ContentView itemPresenter = new();
    readonly List<object> items = new();
    readonly List<View> headerViews = new();
    readonly Dictionary<int, View> itemViews = new();
    double itemHeaderMinWidth = -1;
    double itemHeaderMaxWidth = double.PositiveInfinity;

    public TabView()
    {
        var grid = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        grid.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = headerPanel }, 0, 0);
        grid.Add(itemPresenter, 0, 1);
        Content = grid;
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>Index of the selected tab (two-way by default); set it to select a tab, as a header tap does.</summary>
    public int SelectedItemIndex
    {
        get => (int)GetValue(SelectedItemIndexProperty);
        set => SetValue(SelectedItemIndexProperty, value);
    }

    public DataTemplate ItemHeaderTemplate
    {
        get => (DataTemplate)GetValue(ItemHeaderTemplateProperty);
        set => SetValue(ItemHeaderTemplateProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    /// <summary>The header views, one per item in ItemsSource order (each one's BindingContext is its item).</summary>
    public IReadOnlyList<View> HeaderViews => headerViews;

    /// <summary>The selected item's content view (BindingContext = the selected item), or null when nothing is selected.</summary>
    public View SelectedItemView => itemPresenter.Content;

    public double ItemHeaderMinWidth
    {
        get => itemHeaderMinWidth;
        set { itemHeaderMinWidth = value; headerViews.ForEach(v => v.MinimumWidthRequest = value); }
    }

    public double ItemHeaderMaxWidth
    {
        get => itemHeaderMaxWidth;
        set { itemHeaderMaxWidth = value; headerViews.ForEach(v => v.MaximumWidthRequest = value); }
    }

    public double HeaderPanelItemSpacing
    {
        get => headerPanel.Spacing;
        set => headerPanel.Spacing = value;
    }

    public Color HeaderPanelBackgroundColor
    {
        get => headerPanel.BackgroundColor;
        set => headerPanel.BackgroundColor = value;
    }

    public double HeaderPanelShadowHeight { get; set; }
    public double HeaderPanelShadowRadius { get; set; }
    public bool IsSelectedItemIndicatorVisible { get; set; } = true;
    public double HeaderPanelMaxWidth { get; set; }

    bool IsInRange(int index) => index >= 0 && index < items.Count;

    void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        if (oldValue is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnCollectionChanged;
        if (newValue is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnCollectionChanged;
        Rebuild();
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    // Builds one header per item, then shows the selection.
    void Rebuild()
    {
        items.Clear();
        if (ItemsSource != null)
            items.AddRange(ItemsSource.Cast<object>());
        headerViews.Clear();
        headerPanel.Clear();
        itemViews.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            var header = CreateView(ItemHeaderTemplate, items[i]);
            header.MinimumWidthRequest = itemHeaderMinWidth;
            header.MaximumWidthRequest = itemHeaderMaxWidth;
            int index = i;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (_, _) => SelectedItemIndex = index;
            header.GestureRecognizers.Add(tap);
            headerViews.Add(header);
            headerPanel.Add(header);
        }
        ShowSelection();
    }

    // Selects the first item if the index is out of range, and puts the selected item's content below the headers.
    void ShowSelection()
    {
        if (items.Count > 0 && !IsInRange(SelectedItemIndex))
        {
            SelectedItemIndex = 0; // raises propertyChanged, which shows item 0
            return;
        }
        if (!IsInRange(SelectedItemIndex))
        {
            itemPresenter.Content = null;
            return;
        }
        int index = SelectedItemIndex;
        if (!itemViews.TryGetValue(index, out var view))
            itemViews[index] = view = CreateView(ItemTemplate, items[index]);
        itemPresenter.Content = view;
    }

    View CreateView(DataTemplate template, object item)
    {
        if (template is DataTemplateSelector selector)
            template = selector.SelectTemplate(item, this);
        var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
        view.BindingContext = item;
        return view;
    }
}
