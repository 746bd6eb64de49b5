// Stands in for DevExpress's DataGridView control (DevExpress.Maui.DataGrid), which is not available here.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Maui.DataGrid;

/// <summary>
/// A grid of the items in <see cref="ItemsSource"/>, built from MAUI labels and rebuilt whenever
/// ItemsSource (or, if it notifies, its contents), the columns or the summaries change. The Content
/// is a ScrollView over a VerticalStackLayout of lines: a header (each column's Caption), one line
/// per item (each column's FieldName value, formatted with its DisplayFormat; null shows as empty)
/// and, when TotalSummaries has entries, the totals (under each column, the summary defined for its
/// FieldName).
/// Row handles are positions in display order (the order ItemsSource enumerates), from 0.
/// </summary>
public class DataGridView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
        nameof(ItemsSource), typeof(IEnumerable), typeof(DataGridView), null,
        propertyChanged: (bindable, oldValue, newValue) =>
            ((DataGridView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    readonly ScrollView scrollView = new();
    readonly List<object> rows = new();
    bool isVerticalScrollBarVisible = true;

    public DataGridView()
    {
        Columns.CollectionChanged += OnPartsChanged;
        TotalSummaries.CollectionChanged += OnPartsChanged;
        StartSwipeItems.CollectionChanged += OnPartsChanged;
        EndSwipeItems.CollectionChanged += OnPartsChanged;
        Content = scrollView;
        Rebuild();
    }

    /// <summary>Raised by a long press on a row (see <see cref="PerformLongPress"/>).</summary>
    public event EventHandler<DataGridGestureEventArgs> LongPress;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public ObservableCollection<GridColumn> Columns { get; } = new();
    public ObservableCollection<GridColumnSummary> TotalSummaries { get; } = new();
    /// <summary>Buttons revealed by swiping a row from its start edge.</summary>
    public ObservableCollection<SwipeItem> StartSwipeItems { get; } = new();
    /// <summary>Buttons revealed by swiping a row from its end edge.</summary>
    public ObservableCollection<SwipeItem> EndSwipeItems { get; } = new();

    /// <summary>The items shown, in display order (index = row handle).</summary>
    public IReadOnlyList<object> Rows => rows;

    public bool IsVerticalScrollBarVisible
    {
        get => isVerticalScrollBarVisible;
        set
        {
            isVerticalScrollBarVisible = value;
            scrollView.VerticalScrollBarVisibility = value ? ScrollBarVisibility.Default : ScrollBarVisibility.Never;
        }
    }

    public bool AllowVirtualHorizontalScrolling { get; set; } = true;
    public bool AllowDragDropRows { get; set; }
    public Color BorderColor { get; set; }
    public double VerticalLineThickness { get; set; }

    /// <summary>Height of the totals line; -1 leaves it to the layout.</summary>
    public double TotalSummaryHeight { get; set; } = -1;

    /// <summary>Default shows the totals line when TotalSummaries has entries, Always shows it anyway, Never hides it.</summary>
    public TotalSummaryVisibility TotalSummaryVisibility { get; set; } = TotalSummaryVisibility.Default;

    /// <summary>Does what a long press on row <paramref name="rowHandle"/> does: raises <see cref="LongPress"/> with its item.</summary>
    public void PerformLongPress(int rowHandle) =>
        LongPress?.Invoke(this, new DataGridGestureEventArgs(rowHandle, RowAt(rowHandle)));

    /// <summary>Does what tapping StartSwipeItems[<paramref name="index"/>] on row <paramref name="rowHandle"/> does: raises its Tap.</summary>
    public void PerformStartSwipe(int rowHandle, int index = 0) => Swipe(StartSwipeItems, rowHandle, index);

    /// <summary>Does what tapping EndSwipeItems[<paramref name="index"/>] on row <paramref name="rowHandle"/> does: raises its Tap.</summary>
    public void PerformEndSwipe(int rowHandle, int index = 0) => Swipe(EndSwipeItems, rowHandle, index);

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        foreach (var part in Parts())
            SetInheritedBindingContext(part, BindingContext);
    }

    void Swipe(IList<SwipeItem> swipeItems, int rowHandle, int index)
    {
        var item = RowAt(rowHandle);
        if (index < 0 || index >= swipeItems.Count)
            throw new ArgumentOutOfRangeException(nameof(index), index, $"The grid has {swipeItems.Count} such swipe items.");
        swipeItems[index].RaiseTap(new SwipeItemTapEventArgs(rowHandle, item));
    }

    object RowAt(int rowHandle) =>
        rowHandle >= 0 && rowHandle < rows.Count
            ? rows[rowHandle]
            : throw new ArgumentOutOfRangeException(nameof(rowHandle), rowHandle, $"The grid shows {rows.Count} rows.");

    IEnumerable<BindableObject> Parts() =>
        Columns.Cast<BindableObject>().Concat(TotalSummaries).Concat(StartSwipeItems).Concat(EndSwipeItems);

    void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        if (oldValue is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnItemsChanged;
        if (newValue is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnItemsChanged;
        Rebuild();
    }

    void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    // A column, summary or swipe item was added or removed: it takes the grid's BindingContext,
    // and changes to its bindable properties (Caption, FieldName, DisplayFormat ...) rebuild the grid.
    void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (BindableObject part in e.OldItems ?? Array.Empty<object>())
            part.PropertyChanged -= OnPartPropertyChanged;
        foreach (BindableObject part in e.NewItems ?? Array.Empty<object>())
        {
            part.PropertyChanged += OnPartPropertyChanged;
            SetInheritedBindingContext(part, BindingContext);
        }
        Rebuild();
    }

    void OnPartPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != BindingContextProperty.PropertyName)
            Rebuild();
    }

    void Rebuild()
    {
        rows.Clear();
        if (ItemsSource != null)
            rows.AddRange(ItemsSource.Cast<object>());

        var lines = new VerticalStackLayout();
        lines.Add(Line(Columns.Select(HeaderLabel)));

        foreach (var row in rows)
        {
            var line = Line(Columns.Select(c => CellLabel(c, Format(ReadField(row, c.FieldName), c.DisplayFormat))));
            line.BindingContext = row;
            lines.Add(line);
        }

        bool showTotals = TotalSummaryVisibility == TotalSummaryVisibility.Always
            || (TotalSummaryVisibility == TotalSummaryVisibility.Default && TotalSummaries.Count > 0);
        if (showTotals)
        {
            var totals = Line(Columns.Select(c => CellLabel(c, TotalText(c))));
            totals.HeightRequest = TotalSummaryHeight;
            lines.Add(totals);
        }
        scrollView.Content = lines;
    }

    static HorizontalStackLayout Line(IEnumerable<Label> labels)
    {
        var line = new HorizontalStackLayout();
        foreach (var label in labels)
            line.Add(label);
        return line;
    }

    static Label HeaderLabel(GridColumn column)
    {
        var label = new Label { Text = column.Caption, HorizontalTextAlignment = column.HorizontalHeaderAlignment };
        if (column.HeaderBackgroundColor != null)
            label.BackgroundColor = column.HeaderBackgroundColor;
        if (column.HeaderFontSize > 0)
            label.FontSize = column.HeaderFontSize;
        if (column.Width.IsAbsolute)
            label.WidthRequest = column.Width.Value;
        return label;
    }

    static Label CellLabel(GridColumn column, string text)
    {
        var label = new Label
        {
            Text = text,
            HorizontalTextAlignment = column.HorizontalContentAlignment,
            VerticalTextAlignment = column.VerticalContentAlignment,
        };
        if (column.FontSize > 0)
            label.FontSize = column.FontSize;
        if (column.Width.IsAbsolute)
            label.WidthRequest = column.Width.Value;
        return label;
    }

    // The summaries defined for the column's field, one per text line; empty if there are none.
    string TotalText(GridColumn column) => string.Join("\n", TotalSummaries
        .Where(s => !string.IsNullOrEmpty(s.FieldName) && s.FieldName == column.FieldName)
        .Select(s => Format(Aggregate(s), s.DisplayFormat)));

    object Aggregate(GridColumnSummary summary)
    {
        var values = rows.Select(r => ToDecimal(ReadField(r, summary.FieldName))).OfType<decimal>().ToList();
        return summary.Type switch
        {
            DataSummaryType.Sum => values.Sum(),
            DataSummaryType.Count => rows.Count,
            DataSummaryType.Min => values.Count > 0 ? values.Min() : null,
            DataSummaryType.Max => values.Count > 0 ? values.Max() : null,
            DataSummaryType.Average => values.Count > 0 ? values.Average() : null,
            _ => null,
        };
    }

    // Reads a property (or a dotted path of properties) of the row's item; null if absent.
    static object ReadField(object item, string fieldName)
    {
        if (string.IsNullOrEmpty(fieldName))
            return null;
        foreach (var name in fieldName.Split('.'))
            item = item?.GetType().GetProperty(name)?.GetValue(item);
        return item;
    }

    static decimal? ToDecimal(object value)
    {
        try
        {
            return value == null ? null : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            return null;
        }
    }

    // "N2"-style formats go to the value's ToString; a format containing "{0" is a composite format.
    static string Format(object value, string format)
    {
        if (value == null)
            return string.Empty;
        if (string.IsNullOrEmpty(format))
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        if (format.Contains("{0"))
            return string.Format(CultureInfo.CurrentCulture, format, value);
        return value is IFormattable formattable
            ? formattable.ToString(format, CultureInfo.CurrentCulture)
            : value.ToString();
    }
}

/// <summary>When the grid shows its totals line.</summary>
public enum TotalSummaryVisibility
{
    Default,
    Always,
    Never,
}
