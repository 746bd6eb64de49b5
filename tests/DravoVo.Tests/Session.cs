using System.Text.Json;
using System.Text.Json.Nodes;
using BackOffice;
using DravoVo;
using PhoneStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DravoVo.Tests;

/// <summary>
/// The app started as a phone starts it, on the device stand-in, against an in-process back-office
/// stand-in over the seed data (changed by the test where it asks). Each session has its own phone
/// preferences; the app's static state is process-wide, so tests run one at a time.
/// </summary>
public sealed class Session : IAsyncDisposable
{
    readonly List<string> output = new();
    readonly string preferences = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid() + ".json");

    public BackOfficeHost Service { get; private set; }
    public TouchScreen Device { get; private set; }
    public Store Store => Service.Store;

    /// <summary>Everything the device printed so far.</summary>
    public List<string> Output { get { lock (output) return output.ToList(); } }

    /// <summary>Starts the service, saves its address in the phone's preferences (unless told not to) and starts the app.</summary>
    public static async Task<Session> Start(bool saved = true, Action<JsonObject> data = null)
    {
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
        // The seed's pending waiter call would race the first poll against sign-in: tests add calls themselves.
        seed["WaiterCalls"] = new JsonArray();
        data?.Invoke(seed);
        var session = new Session { Service = await BackOfficeServer.StartAsync(Store.Parse(seed.ToJsonString())) };
        if (saved)
            File.WriteAllText(session.preferences, JsonSerializer.Serialize(new Dictionary<string, string> { ["ipPort"] = session.Service.Address, ["ObjectID"] = "1" }));
        session.Restart();
        return session;
    }

    /// <summary>Stops the app and starts it again, as a new process would (same preferences and service).</summary>
    public void Restart()
    {
        Device?.Dispose();
        Settings.CurrentUser = new();
        Phone.PreferencesFile = preferences;
        Phone.DeviceName = "test-phone";
        Device = new TouchScreen(line => { lock (output) output.Add(line); });
        Device.Start();
    }

    /// <summary>Runs touches; returns what the device printed meanwhile. The app must not crash.</summary>
    public List<string> Do(params string[] commands)
    {
        int from = Output.Count;
        foreach (var command in commands) Device.Run(command);
        var printed = Output.Skip(from).ToList();
        Assert.False(Device.HasCrashed, string.Join("\n", printed));
        Assert.DoesNotContain(printed, l => l.StartsWith("error:"));
        return printed;
    }

    public string Show() => string.Join("\n", Do("show"));

    public void SignIn(string password = "2222") => Do($"type tbPassword {password}", "tap Вход");

    /// <summary>Runs f on the phone's UI thread.</summary>
    public T OnUi<T>(Func<T> f)
    {
        T result = default;
        Phone.Ui.Send(_ => result = f(), null);
        return result;
    }

    public T Locked<T>(Func<Store, T> f)
    {
        lock (Store.Gate) return f(Store);
    }

    public async ValueTask DisposeAsync()
    {
        Device?.Dispose();
        await Service.DisposeAsync();
        File.Delete(preferences);
    }
}
