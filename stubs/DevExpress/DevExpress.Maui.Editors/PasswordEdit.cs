// Stands in for DevExpress's PasswordEdit editor (DevExpress.Maui.Editors), which is not available here.
namespace DevExpress.Maui.Editors;

/// <summary>A <see cref="TextEdit"/> whose text is masked (<see cref="InputView.IsPassword"/> is true).</summary>
public class PasswordEdit : TextEdit
{
    public static readonly BindableProperty PasswordIconColorProperty = BindableProperty.Create(
        nameof(PasswordIconColor), typeof(Color), typeof(PasswordEdit), null);

    public PasswordEdit()
    {
        IsPassword = true;
    }

    public Color PasswordIconColor
    {
        get => (Color)GetValue(PasswordIconColorProperty);
        set => SetValue(PasswordIconColorProperty, value);
    }

    /// <summary>When the show/hide-password icon is shown; the text stays masked either way here.</summary>
    public IconVisibility PasswordIconVisibility { get; set; } = IconVisibility.Auto;

    /// <summary>The hint given to the platform's autofill service.</summary>
    public AutofillContentType AutofillContentType { get; set; } = AutofillContentType.Password;
}

/// <summary>When an editor's icon is shown.</summary>
public enum IconVisibility
{
    Auto,
    Always,
    Never,
}

/// <summary>What kind of text the platform's autofill service should offer for an editor.</summary>
public enum AutofillContentType
{
    None,
    Username,
    Password,
    NewPassword,
    EmailAddress,
    PhoneNumber,
}
