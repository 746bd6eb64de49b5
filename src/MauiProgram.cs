/*
 * Builds the app: it sets App as the root, enables the DevExpress controls and registers font
 * files under aliases. Build runs only after the whole chain, so every registration must come
 * before it. Markup selects fonts by these aliases.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using DevExpress.Maui;
using DevExpress.Maui.Editors;
using Microsoft.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace DravoVo;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseDevExpress()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");

                // FontFamily values must use the alias, not the file name, and each file name must
                // match a font asset bundled with the app.
                fonts.AddFont("GOTHIC.TTF", "CenturyGothicRegular");
                fonts.AddFont("GOTHICI.TTF", "CenturyGothicItalic");
                fonts.AddFont("GOTHICB.TTF", "CenturyGothicBold");
                fonts.AddFont("GOTHICBI.TTF", "CenturyGothicBoldItalic");
            });
        return builder.Build();
    }
}
