// Stands in for DevExpress's SwipeItem, SwipeItemTapEventArgs and DataGridGestureEventArgs
// (DevExpress.Maui.DataGrid), which are not available here.
namespace DevExpress.Maui.DataGrid;

/// <summary>
/// A button revealed by swiping a grid row (from the start or the end edge); tapping it raises
/// <see cref="Tap"/> with that row's item.
/// </summary>
public class SwipeItem : BindableObject
{
    public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
        nameof(Caption), typeof(string), typeof(SwipeItem), null);

    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
        nameof(BackgroundColor), typeof(Color), typeof(SwipeItem), null);

    public static readonly BindableProperty FontColorProperty = BindableProperty.Create(
        nameof(FontColor), typeof(Color), typeof(SwipeItem), null);

    public event EventHandler<SwipeItemTapEventArgs> Tap;

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public Color BackgroundColor
    {
        get => (Color)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }

    public Color FontColor
    {
        get => (Color)GetValue(FontColorProperty);
        set => SetValue(FontColorProperty, value);
    }

    public double FontSize { get; set; }
    public double WidthRequest { get; set; } = -1;

    internal void RaiseTap(SwipeItemTapEventArgs args) => Tap?.Invoke(this, args);
}

/// <summary>The row a tapped <see cref="SwipeItem"/> belongs to.</summary>
public class SwipeItemTapEventArgs : EventArgs
{
    public SwipeItemTapEventArgs(int rowHandle, object item)
    {
        RowHandle = rowHandle;
        Item = item;
    }

    /// <summary>The row's position in display order, from 0.</summary>
    public int RowHandle { get; }

    /// <summary>The row's object from ItemsSource.</summary>
    public object Item { get; }
}

/// <summary>The row a gesture (such as <see cref="DataGridView.LongPress"/>) was made on.</summary>
public class DataGridGestureEventArgs : EventArgs
{
    public DataGridGestureEventArgs(int rowHandle, object item)
    {
        RowHandle = rowHandle;
        Item = item;
    }

    /// <summary>The row's position in display order, from 0.</summary>
    public int RowHandle { get; }

    /// <summary>The row's object from ItemsSource.</summary>
    public object Item { get; }
}
