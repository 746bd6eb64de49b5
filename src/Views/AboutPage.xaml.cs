/*
 * Shows the app version and build date on the about page, and opens one of two external sites when
 * their controls are used. The build date is not read from file metadata. It is parsed from the
 * assembly's informational version text and shown as day.month.year.
 */
using System.Reflection;
using Microsoft.Maui.Controls.Xaml;

namespace DravoVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public  partial class AboutPage : ContentPage
{
	public AboutPage()
	{
        InitializeComponent();
		lblAbout.Text = $"Версия: {AppInfo.VersionString}  ({GetBuildDate(Assembly.GetExecutingAssembly()).ToString("dd.MM.yyyy")})";
    }
    async void LearnMore_Clicked(object sender, EventArgs e)
    {
        await Launcher.Default.OpenAsync("https://vendor.example");
    }
	async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
        await Launcher.Default.OpenAsync("https://icons8.com");
    }
    private static DateTime GetBuildDate(Assembly assembly)
    {
        var attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
        if (attribute?.InformationalVersion != null)
        {
            var value = attribute.InformationalVersion;
            // The index must be above zero, so a version string that lacks the marker, or starts
            // with it, falls through to the default.
            var index = value.IndexOf("+build");
            if (index > 0)
            {
                value = value.Substring(index + "+build".Length);
                // Only a suffix of exactly fourteen digits in this layout parses; any trailing
                // text after the timestamp makes parsing fail.
                if (DateTime.TryParseExact(value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result))
                {
                    return result;
                }
            }
        }
        // Every failure path returns DateTime's minimum value, which the label then shows as the
        // build date.
        return default;
    }

}
