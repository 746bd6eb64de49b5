// Stands in for DevExpress's GridColumnSummary (DevExpress.Maui.DataGrid), which is not available here.
namespace DevExpress.Maui.DataGrid;

/// <summary>
/// A total shown under the column whose FieldName matches: the <see cref="Type"/> aggregate of the
/// rows' values converted to decimal (nulls skipped), formatted with <see cref="DisplayFormat"/>.
/// </summary>
public class GridColumnSummary : BindableObject
{
    public static readonly BindableProperty FieldNameProperty = BindableProperty.Create(
        nameof(FieldName), typeof(string), typeof(GridColumnSummary), null);

    public static readonly BindableProperty TypeProperty = BindableProperty.Create(
        nameof(Type), typeof(DataSummaryType), typeof(GridColumnSummary), DataSummaryType.None);

    public static readonly BindableProperty DisplayFormatProperty = BindableProperty.Create(
        nameof(DisplayFormat), typeof(string), typeof(GridColumnSummary), null);

    public string FieldName
    {
        get => (string)GetValue(FieldNameProperty);
        set => SetValue(FieldNameProperty, value);
    }

    public DataSummaryType Type
    {
        get => (DataSummaryType)GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    public string DisplayFormat
    {
        get => (string)GetValue(DisplayFormatProperty);
        set => SetValue(DisplayFormatProperty, value);
    }
}

/// <summary>The aggregate a <see cref="GridColumnSummary"/> computes.</summary>
public enum DataSummaryType
{
    None,
    Sum,
    Count,
    Min,
    Max,
    Average,
}
