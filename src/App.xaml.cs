/*
 * Sets the UI culture from the saved "culture" preference (ru-RU when none is saved), forces dark
 * theme in both MAUI and AndroidX, then opens the restaurant page inside a navigation stack.
 */
using System.Globalization;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace DravoVo;
public partial class App : Application
{
    protected override void OnStart()
    {
    }

    public App()
    {
        InitializeComponent();
        var culture = Microsoft.Maui.Storage.Preferences.Get("culture", "ru-RU");

        // Only a stored empty string is skipped, because the default value is never empty.
        if (!string.IsNullOrEmpty(culture))
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        Application.Current.UserAppTheme = AppTheme.Dark;
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
        MainPage = new NavigationPage(new MainPageRestaurant());
    }
}
