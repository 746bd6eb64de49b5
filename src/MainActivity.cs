/*
 * Declares the Android launcher activity hosting the app, started under the splash theme. The
 * listed configuration changes are handled by the running activity instead of causing it to be
 * recreated.
 */
using Android.App;
using Android.Content.PM;

namespace DravoVo
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
