// Stands in for DevExpress's TextEdit editor (DevExpress.Maui.Editors), which is not available here.
namespace DevExpress.Maui.Editors;

/// <summary>
/// A one-line text editor: an <see cref="Entry"/> (Text, TextChanged, Completed are Entry's) with
/// DevExpress's label and font properties mapped onto it. The label text shows as the placeholder
/// while the box is empty.
/// </summary>
public class TextEdit : Entry
{
    public static readonly BindableProperty TextFontSizeProperty = BindableProperty.Create(
        nameof(TextFontSize), typeof(double), typeof(TextEdit), -1d,
        propertyChanged: (bindable, _, value) => ((Entry)bindable).FontSize = (double)value);

    public static readonly BindableProperty TextVerticalAlignmentProperty = BindableProperty.Create(
        nameof(TextVerticalAlignment), typeof(TextAlignment), typeof(TextEdit), TextAlignment.Center,
        propertyChanged: (bindable, _, value) => ((Entry)bindable).VerticalTextAlignment = (TextAlignment)value);

    public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
        nameof(LabelText), typeof(string), typeof(TextEdit), null,
        propertyChanged: (bindable, _, value) => ((Entry)bindable).Placeholder = (string)value);

    public static readonly BindableProperty LabelFontSizeProperty = BindableProperty.Create(
        nameof(LabelFontSize), typeof(double), typeof(TextEdit), -1d);

    public static readonly BindableProperty LabelColorProperty = BindableProperty.Create(
        nameof(LabelColor), typeof(Color), typeof(TextEdit), null,
        propertyChanged: (bindable, _, value) => ((Entry)bindable).PlaceholderColor = (Color)value);

    public static readonly BindableProperty FocusedLabelColorProperty = BindableProperty.Create(
        nameof(FocusedLabelColor), typeof(Color), typeof(TextEdit), null);

    public static readonly BindableProperty FocusedBorderColorProperty = BindableProperty.Create(
        nameof(FocusedBorderColor), typeof(Color), typeof(TextEdit), null);

    public double TextFontSize
    {
        get => (double)GetValue(TextFontSizeProperty);
        set => SetValue(TextFontSizeProperty, value);
    }

    public TextAlignment TextVerticalAlignment
    {
        get => (TextAlignment)GetValue(TextVerticalAlignmentProperty);
        set => SetValue(TextVerticalAlignmentProperty, value);
    }

    /// <summary>The caption above the box; also shown as the Entry's Placeholder.</summary>
    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    public double LabelFontSize
    {
        get => (double)GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    /// <summary>The caption's colour; also the Entry's PlaceholderColor.</summary>
    public Color LabelColor
    {
        get => (Color)GetValue(LabelColorProperty);
        set => SetValue(LabelColorProperty, value);
    }

    public Color FocusedLabelColor
    {
        get => (Color)GetValue(FocusedLabelColorProperty);
        set => SetValue(FocusedLabelColorProperty, value);
    }

    public Color FocusedBorderColor
    {
        get => (Color)GetValue(FocusedBorderColorProperty);
        set => SetValue(FocusedBorderColorProperty, value);
    }
}
