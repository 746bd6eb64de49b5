/*
 * Holds app-wide state in static properties: current user and object, server address, database
 * names, date range, location filter and theme. Network calls go through MethodExecute, and
 * GetUserAsync and GetListObjects store their results here. Each read of IsSettings triggers a
 * fresh connection check. ChangeTheme persists the theme to Preferences and applies it to
 * Application.Current, so it needs a running application. The global using makes
 * Microsoft.Maui.Storage visible to every file in the project.
 */
global using Microsoft.Maui.Storage;
using System.Threading.Tasks;
using DravoVo.ItemsData;
using DravoVo.Methods;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace DravoVo;

public static class Settings
{
  public static UsersItems CurrentUser { get; set; } = new UsersItems();
  public static ObjectItems CurrentObject { get; set; } = new ObjectItems();
  public static bool SaveUser { get; set; } = false;
  public static bool StatusConnect { get; set; }
  public static DateTime StartDate { get; set; } = DateTime.Now;
  public static DateTime EndDate { get; set; } = DateTime.Now;
  public static string ipPort { get; set; } = "10.0.2.2:5003";
  public static string DataBaseName { get; set; } = string.Empty;
  public static int ObjectID { get; set; } = 1;
  public static string DataBaseNameTmp { get; set; } = string.Empty;
  public static string Location { get; set; } = "Все";
  /// <summary>
  /// Each read runs a connection check unless ipPort is blank or whitespace; the setter discards
  /// any value.
  /// </summary>
  public static bool IsSettings
  {
    get
    {
      if (string.IsNullOrWhiteSpace(Settings.ipPort)) return false;
      return CheckSettings();
    }
    set { }
  }
  public static int Theme {get;set;} = (int)AppTheme.Dark;

  public static List<ObjectItems> listObject { get; set; }

  public static string apiUrl
  {
    get
    {
      if (ipPort.StartsWith("http://") == false) return "http://" + ipPort;
      return ipPort;
    }
  }
  public static AllInfo allInfo { get; set; }
  public static bool CheckSettings()
  {
    return MethodExecute.CheckConnection();
  }

  public async static Task GetListObjects()
  {
    // listObject is emptied before the await, so anything reading it during the call sees an empty
    // list rather than the previous one.
    listObject = new List<ObjectItems>();
    listObject = await MethodExecute.GetListObjects();
  }
  public async static Task GetUserAsync(string password)
  {
    var respond = await MethodExecute.GetUsers(password);
    // A null response resets CurrentUser to a fresh empty UsersItems instead of keeping the
    // previous user.
    if (respond != null)
    {
      Settings.CurrentUser = respond;
    }
    else
    {
      Settings.CurrentUser = new UsersItems();
    }
  }

  /// <summary>
  /// With isStart false, toggles between Light and Dark, saves under the "Theme" key and returns
  /// the new theme's label. With isStart true, applies the current Theme unchanged and returns its
  /// label. Example: Theme Dark, isStart false, so Theme becomes Light and the call returns "Тема:
  /// Светлая".
  /// </summary>
  public static string ChangeTheme(bool isStart = false)
  {
   
    switch (Theme)
    {
      case (int)AppTheme.Light:
        if (isStart == false)
        {
          Theme = (int)AppTheme.Dark;
          Preferences.Set("Theme", Theme);
        }
        Application.Current.UserAppTheme = (AppTheme)Theme;
        if (isStart == false)
          return "Тема: Тёмная";
        else return "Тема: Светлая";

      case (int)AppTheme.Dark:
        if (isStart==false)
        {
          Theme = (int)AppTheme.Light;
          Preferences.Set("Theme", Theme);
        }
        Application.Current.UserAppTheme = (AppTheme)Theme;
        if (isStart == false)
          return "Тема: Светлая";
        else return "Тема: Тёмная";

      // Any other stored value becomes Dark when toggling. With isStart true it is applied as is,
      // while the label still reads "Тема: Тёмная".
      default:
        if (isStart==false)
        {
          Theme = (int)AppTheme.Dark;
          Preferences.Set("Theme", Theme);
        }
        Application.Current.UserAppTheme = (AppTheme)Theme;
        return "Тема: Тёмная";
    }
    
  }
}
