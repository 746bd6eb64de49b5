// Stands in for DevExpress's GridColumn, TextColumn and NumberColumn (DevExpress.Maui.DataGrid),
// which are not available here.
namespace DevExpress.Maui.DataGrid;

/// <summary>
/// One column of a <see cref="DataGridView"/>: its header shows <see cref="Caption"/>, its cells
/// show each row item's <see cref="FieldName"/> property formatted with <see cref="DisplayFormat"/>
/// (a .NET format string such as "N2", or a composite one containing "{0").
/// </summary>
public abstract class GridColumn : BindableObject
{
    public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
        nameof(Caption), typeof(string), typeof(GridColumn), null);

    public static readonly BindableProperty FieldNameProperty = BindableProperty.Create(
        nameof(FieldName), typeof(string), typeof(GridColumn), null);

    public static readonly BindableProperty DisplayFormatProperty = BindableProperty.Create(
        nameof(DisplayFormat), typeof(string), typeof(GridColumn), null);

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public string FieldName
    {
        get => (string)GetValue(FieldNameProperty);
        set => SetValue(FieldNameProperty, value);
    }

    public string DisplayFormat
    {
        get => (string)GetValue(DisplayFormatProperty);
        set => SetValue(DisplayFormatProperty, value);
    }

    public Color HeaderBackgroundColor { get; set; }
    public Color HeaderBorderColor { get; set; }
    public Color HeaderBottomBorderColor { get; set; }
    /// <summary>Header font size; 0 or less leaves the label's default.</summary>
    public double HeaderFontSize { get; set; }
    /// <summary>Cell font size; 0 or less leaves the label's default.</summary>
    public double FontSize { get; set; }
    public TextAlignment HorizontalHeaderAlignment { get; set; } = TextAlignment.Start;
    public TextAlignment HorizontalContentAlignment { get; set; } = TextAlignment.Start;
    public TextAlignment VerticalContentAlignment { get; set; } = TextAlignment.Center;
    /// <summary>An absolute width sets the header's and cells' WidthRequest; "Auto" and "*" leave them to the layout.</summary>
    public GridLength Width { get; set; } = GridLength.Star;
    public FixedStyle FixedStyle { get; set; } = FixedStyle.None;
    /// <summary>Place in the row's cell layout (DevExpress's multi-line rows); the stand-in shows columns on one line.</summary>
    public int Column { get; set; }
    public int Row { get; set; }
    public int ColumnSpan { get; set; } = 1;
}

/// <summary>A column whose cells show text.</summary>
public class TextColumn : GridColumn
{
}

/// <summary>A column whose cells show numbers.</summary>
public class NumberColumn : GridColumn
{
}

/// <summary>Whether a column stays in place while the others scroll sideways.</summary>
public enum FixedStyle
{
    None,
    Start,
    End,
}
