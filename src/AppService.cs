using DevExpress.Maui.Editors;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace DravoVo
{
    public static class AppService
    {
        /// <summary> Если задать true то экран будет не гаснуть </summary>
        public static void LockScreen(bool lockStatus)
        {
            // Every exception is swallowed, so this never throws. If the device refuses, the
            // screen keeps its current setting.
            try
            {
                DeviceDisplay.KeepScreenOn = lockStatus;
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
       
    }
}
