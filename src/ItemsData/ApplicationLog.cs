/*
 * One log record to post to the server; its source, user, device name, local time and status are
 * filled in when the record is created.
 */
namespace DravoVo.ItemsData;

public class ApplicationLog
{
    public string Message { get; set; }
    
    public string MessageSource { get; set; } = "TeltaRex uOrder";

    public int UserID { get; set; } = Settings.CurrentUser.ID;

    public string MachineName { get; set; } = Microsoft.Maui.Devices.DeviceInfo.Name;

    public DateTime UserRealTime { get; set; } = DateTime.Now;

    public int Status { get; set; } = 1;
}
