// Stands in for DevExpress's UseDevExpress() app-builder extension (DevExpress.Maui.Core), which is
// not available here.
namespace DevExpress.Maui;

public static class DevExpressMauiExtensions
{
    /// <summary>
    /// The real call registers DevExpress's platform handlers. The stand-in controls are built from
    /// MAUI's own controls and need no handlers, so the builder is returned unchanged.
    /// </summary>
    public static MauiAppBuilder UseDevExpress(this MauiAppBuilder builder) => builder;
}
