// Stand-in for the phone the app runs on: its UI thread, preferences kept in a file, device name,
// screen, vibration, app info, browser launcher and alert dialogs. What the phone would show or do
// (an alert, a vibration, an opened address, a crash) is written to Output.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace PhoneStandIn;

public static class Phone
{
    /// <summary>Where the phone prints what happens on it.</summary>
    public static Action<string> Output { get; set; } = Console.WriteLine;

    /// <summary>The preferences file; PHONE_PREFERENCES, else one in the user's local data folder.</summary>
    public static string PreferencesFile { get; set; } = Environment.GetEnvironmentVariable("PHONE_PREFERENCES")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "phone-stand-in", "preferences.json");

    /// <summary>The device's name; PHONE_NAME, else the machine's name.</summary>
    public static string DeviceName { get; set; } = Environment.GetEnvironmentVariable("PHONE_NAME") ?? Environment.MachineName;

    public static UiThread Ui { get; private set; }

    /// <summary>The alerts on screen, the newest on top of the others.</summary>
    static readonly Stack<Alert> alerts = new();

    /// <summary>The alert on top, waiting for the user, if any.</summary>
    public static Alert PendingAlert
    {
        get { lock (alerts) return alerts.TryPeek(out var alert) ? alert : null; }
    }

    public sealed record Alert(string Title, string Message, string Accept, string Cancel, TaskCompletionSource<bool> Answer)
    {
        /// <summary>"alert: TITLE | MESSAGE [ACCEPT/CANCEL]", as the device prints it.</summary>
        public override string ToString() =>
            $"alert: {Title} | {Message} [{string.Join("/", new[] { Accept, Cancel }.Where(b => b != null))}]";
    }

    /// <summary>Turns the phone on: a new UI thread with MAUI's dispatcher, and the device's services.</summary>
    public static void Start(Assembly appAssembly)
    {
        Ui?.Stop();
        lock (alerts) alerts.Clear();
        Ui = new UiThread();
        Ui.Crashed += ex => Output("crash: " + ex);
        DispatcherProvider.SetCurrent(Ui);
        Plug(typeof(Preferences), "defaultImplementation", new FilePreferences(PreferencesFile));
        Plug(typeof(DeviceInfo), "currentImplementation", new PhoneInfo());
        Plug(typeof(DeviceDisplay), "currentImplementation", new Screen());
        Plug(typeof(Vibration), "defaultImplementation", new Vibrator());
        Plug(typeof(AppInfo), "currentImplementation", new PhoneAppInfo(appAssembly));
        Plug(typeof(Launcher), "defaultImplementation", new Browser());
    }

    static void Plug(Type facade, string field, object implementation) =>
        facade.GetField(field, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, implementation);

    /// <summary>Shows an alert on top of any on screen and waits for the user's answer (true for the accept button).</summary>
    public static Task<bool> ShowAlert(Page page, AlertArguments args)
    {
        var alert = new Alert(args.Title, args.Message, args.Accept, args.Cancel, new TaskCompletionSource<bool>());
        lock (alerts)
        {
            alerts.Push(alert);
            Output(alert.ToString());
        }
        return alert.Answer.Task;
    }

    /// <summary>The user taps the top alert's accept (true) or cancel (false) button; the one beneath is on screen again.</summary>
    public static void Answer(bool accept)
    {
        Alert alert;
        lock (alerts)
        {
            if (!alerts.TryPop(out alert)) throw new InvalidOperationException("No alert is on screen.");
            if (alerts.TryPeek(out var beneath)) Output(beneath.ToString());
        }
        Ui.Post(_ => alert.Answer.SetResult(accept || alert.Cancel == null), null);
    }

    sealed class FilePreferences : IPreferences
    {
        readonly string file;
        readonly Dictionary<string, string> values;

        public FilePreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

        public bool ContainsKey(string key, string sharedName = null) => values.ContainsKey(Key(key, sharedName));

        public void Remove(string key, string sharedName = null)
        {
            values.Remove(Key(key, sharedName));
            Save();
        }

        public void Clear(string sharedName = null)
        {
            foreach (var key in values.Keys.Where(k => string.IsNullOrEmpty(sharedName) ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                values.Remove(key);
            Save();
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null) values.Remove(Key(key, sharedName));
            else values[Key(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            Save();
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            if (!values.TryGetValue(Key(key, sharedName), out var text)) return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(DateTime)) return (T)(object)DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    sealed class PhoneInfo : IDeviceInfo
    {
        public string Model => "Stand-in phone";
        public string Manufacturer => "Stand-in";
        public string Name => DeviceName;
        public string VersionString => "13";
        public Version Version => new(13, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class Screen : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class Vibrator : IVibration
    {
        public bool IsSupported => true;
        public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
        public void Vibrate(TimeSpan duration) => Output($"vibrate: {duration.TotalMilliseconds} ms");
        public void Cancel() { }
    }

    sealed class PhoneAppInfo : IAppInfo
    {
        readonly AssemblyName app;

        public PhoneAppInfo(Assembly assembly) => app = assembly.GetName();

        public string PackageName => app.Name;
        public string Name => app.Name;
        public string VersionString => Version.ToString(3);
        public Version Version => app.Version ?? new Version(1, 0, 0);
        public string BuildString => Version.Revision < 0 ? "0" : Version.Revision.ToString();
        public void ShowSettingsUI() => Output("open: settings of " + Name);
        public AppTheme RequestedTheme => AppTheme.Dark;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class Browser : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => OpenAsync(uri.ToString());
        public Task<bool> OpenAsync(OpenFileRequest request) => OpenAsync(request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri.ToString());
        public Task<bool> TryOpenAsync(string uri) => OpenAsync(uri);

        public Task<bool> OpenAsync(string uri)
        {
            Output("open: " + uri);
            return Task.FromResult(true);
        }
    }
}
