/*
 * Android application class that hands app construction to MauiProgram.CreateMauiApp. The Android
 * runtime creates it through the handle-and-ownership constructor.
 */
using Android.App;
using Android.Runtime;

namespace DravoVo;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }
    protected override MauiApp CreateMauiApp()
    {
        return MauiProgram.CreateMauiApp();
    }
}
