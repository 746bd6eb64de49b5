// Stands in for DevExpress's DXPopup control (DevExpress.Maui.Controls), which is not available here.
using System.ComponentModel;

namespace DevExpress.Maui.Controls;

/// <summary>
/// A popup that overlays the page. Its <see cref="ContentView.Content"/> is shown while
/// <see cref="IsOpen"/> is true, whatever the popup's own place in the layout or its ancestors'
/// visibility (the app gives it MaximumHeightRequest="0" in the page grid). Setting IsOpen raises
/// <see cref="Opening"/> or <see cref="Closing"/> first; a handler that sets Cancel keeps IsOpen as it was.
/// </summary>
public class DXPopup : ContentView
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
        nameof(IsOpen), typeof(bool), typeof(DXPopup), false, BindingMode.TwoWay,
        coerceValue: (bindable, value) => ((DXPopup)bindable).ConfirmChange((bool)value));

    public static readonly BindableProperty ScrimColorProperty = BindableProperty.Create(
        nameof(ScrimColor), typeof(Color), typeof(DXPopup), null);

    public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(
        nameof(ShadowColor), typeof(Color), typeof(DXPopup), null);

    /// <summary>Raised before the popup opens; set Cancel to keep it closed.</summary>
    public event EventHandler<CancelEventArgs> Opening;

    /// <summary>Raised before the popup closes; set Cancel to keep it open.</summary>
    public event EventHandler<CancelEventArgs> Closing;

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public Color ScrimColor
    {
        get => (Color)GetValue(ScrimColorProperty);
        set => SetValue(ScrimColorProperty, value);
    }

    public Color ShadowColor
    {
        get => (Color)GetValue(ShadowColorProperty);
        set => SetValue(ShadowColorProperty, value);
    }

    public bool AllowAnimation { get; set; } = true;
    public bool AllowShadow { get; set; } = true;
    public bool AllowScrim { get; set; } = true;
    public bool CloseOnScrimTap { get; set; } = true;
    public double CornerRadius { get; set; }
    public Placement Placement { get; set; } = Placement.Bottom;
    public PopupVerticalAlignment VerticalAlignment { get; set; } = PopupVerticalAlignment.Center;
    public PopupHorizontalAlignment HorizontalAlignment { get; set; } = PopupHorizontalAlignment.Center;

    // Called with every new IsOpen value before it is stored: asks the handlers and returns the
    // value to keep.
    bool ConfirmChange(bool value)
    {
        if (value == IsOpen)
            return value;
        var args = new CancelEventArgs();
        (value ? Opening : Closing)?.Invoke(this, args);
        return args.Cancel ? IsOpen : value;
    }
}

/// <summary>Which side of its anchor the popup opens on (DXPopup.Placement).</summary>
public enum Placement
{
    Top,
    Bottom,
    Left,
    Right,
}

/// <summary>Where the popup sits vertically on the page (DXPopup.VerticalAlignment).</summary>
public enum PopupVerticalAlignment
{
    Top,
    Center,
    Bottom,
    Stretch,
}

/// <summary>Where the popup sits horizontally on the page (DXPopup.HorizontalAlignment).</summary>
public enum PopupHorizontalAlignment
{
    Left,
    Center,
    Right,
    Stretch,
}
