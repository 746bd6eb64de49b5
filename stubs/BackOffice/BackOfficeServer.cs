// Stand-in for the restaurant's back-office REST service, which cannot be had here.
// Builds the minimal API: every route the waiter app's MethodExecute calls, answered from the Store.
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace BackOffice;

/// <summary>
/// Hosts a small ASP.NET Core minimal-API web server over an in-memory Store. StartAsync builds the
/// app with Build, binds it to one URL and returns a BackOfficeHost that carries the bound address
/// without its scheme; disposing the host stops the server. A middleware first collapses repeated
/// slashes and drops a trailing slash, so either form of a path reaches its route. Every route but
/// /api/checksettings holds the store's Gate lock while it reads or changes the store and
/// serialises its answer with Store.Json inside that lock, and POST bodies are read before the lock
/// is taken. Errors come back as plain text with a status code, and a missing or malformed JSON
/// body counts as absent.
/// </summary>
public static class BackOfficeServer
{
    const string JsonType = "application/json; charset=utf-8";

    /// <summary>Builds and starts the service over a store (e.g. from Store.Parse) on url ("http://127.0.0.1:0" = a free port).</summary>
    public static async Task<BackOfficeHost> StartAsync(Store store, string url = "http://127.0.0.1:0")
    {
        var app = Build(store);
        app.Urls.Clear();
        app.Urls.Add(url);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features
            .Get<IServerAddressesFeature>().Addresses.First();
        return new BackOfficeHost(app, store, address[(address.IndexOf("://") + 3)..]);
    }

    /// <summary>"--data PATH" (or "--data=PATH") from the command line, else data.json beside the assembly.</summary>
    public static string DataFileFromArgs(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) return args[i + 1];
            if (args[i].StartsWith("--data=")) return args[i]["--data=".Length..];
        }
        return Path.Combine(AppContext.BaseDirectory, "data.json");
    }

    /// <summary>The configured but not yet started app; args may carry --urls etc.</summary>
    public static WebApplication Build(Store store, string[] args = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args ?? [],
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        app.Use((ctx, next) =>
        {
            // "//api/x/" and "/api/x" are the same route.
            var path = ctx.Request.Path.Value ?? "/";
            while (path.Contains("//")) path = path.Replace("//", "/");
            ctx.Request.Path = path.Length > 1 ? path.TrimEnd('/') : path;
            return next(ctx);
        });
        app.UseRouting();
        MapRoutes(app, store);
        return app;
    }

    static void MapRoutes(WebApplication app, Store s)
    {
        // Answers are serialised inside the lock, so they are snapshots.
        IResult Read(Func<IResult> answer)
        {
            lock (s.Gate)
            {
                return answer();
            }
        }

        app.MapGet("/api/checksettings", () => Results.Text(
            $"Data Source = backoffice; Initial Catalog = {s.Name}; User ID = waiter", "text/plain; charset=utf-8"));

        app.MapGet("/api/objects", () => Read(() => Ok(s.Venues)));

        app.MapGet("/api/restaurant/allTables/{objectId}", (string objectId) => Read(() =>
            int.TryParse(objectId, out var id) && s.Venues.Any(v => v.ID == id)
                ? Ok(s.Tables.Where(t => t.ObjectID == id).Select(s.TableStatus).ToList())
                : Fail(404, "no such venue")));

        app.MapGet("/api/restaurant/oneTableStatus", (HttpRequest r) => Read(() =>
        {
            var tableId = QueryInt(r, "tableID");
            if (tableId == null) return Fail(400, "tableID expected");
            var table = s.FindTable(tableId.Value, QueryInt(r, "objectid") ?? 0);
            return table == null ? Fail(404, "no such table") : Ok(s.TableStatus(table));
        }));

        app.MapGet("/api/restaurant/allgoods", () => Read(() => Ok(s.Goods)));
        app.MapGet("/api/restaurant/allmodifiers", () => Read(() => Ok(s.Modifiers)));
        app.MapGet("/api/restaurant/ordersnote/positions", () => Read(() => Ok(s.PositionsNotes)));

        app.MapGet("/api/restaurant/allmenu", (HttpRequest r) => Read(() => s.Menus.Count == 0
            ? Results.Text("\"Меню видимо не создано\"", JsonType)
            : Ok(s.MenuView(QueryBool(r, "isImageGroup"), QueryBool(r, "isImageGood")))));

        app.MapGet("/api/all", () => Read(() => Ok(new
        {
            GoodsItems = s.Goods,
            GoodsModifiers = s.Modifiers,
            MenuItems = s.MenuView(true, true),
            ObjectDict = s.Venues,
            s.PositionsNotes,
        })));

        app.MapGet("/api/user/{password}", (string password) => Read(() =>
            s.Users.FirstOrDefault(u => u.Password == password) is { } user ? Ok(user) : Fail(404, "no such user")));

        app.MapGet("/api/restaurant/order", (HttpRequest r) => Read(() =>
            s.Orders.FirstOrDefault(o => o.ID == QueryInt(r, "orderID")) is { } order ? Ok(order) : Fail(404, "no such order")));

        app.MapGet("/api/restaurant/ordersdetails", (HttpRequest r) => Read(() =>
        {
            var id = QueryInt(r, "orderID");
            return s.Orders.Any(o => o.ID == id) ? Ok(s.LinesOf(id.Value)) : Fail(404, "no such order");
        }));

        app.MapPost("/api/restaurant/addorder", async (HttpRequest r) =>
        {
            var order = await Body<Order>(r);
            if (order == null) return Fail(400, "order expected");
            lock (s.Gate)
            {
                var table = s.FindTable(order.TableID, order.ObjectID);
                if (table == null) return Fail(404, "no such table");
                if (s.OpenOrder(table) is { } open) return Fail(409, $"table already has open order {open.ID}");
                order.ID = s.Orders.Select(o => o.ID).DefaultIfEmpty().Max() + 1;
                order.DocNumber = s.Orders.Select(o => o.DocNumber).DefaultIfEmpty().Max() + 1;
                order.SecondNumber = s.Orders.Select(o => o.SecondNumber).DefaultIfEmpty().Max() + 1;
                order.ObjectID = table.ObjectID;
                order.Status = 1;
                order.IsPaid = false;
                if (order.CreatedDateTime == default)
                {
                    order.CreatedDateTime = DateTime.Now;
                }
                s.Orders.Add(order);
                return Ok(order);
            }
        });

        app.MapPost("/api/restaurant/updateorder", async (HttpRequest r) =>
        {
            var posted = await Body<Order>(r);
            if (posted == null) return Fail(400, "order expected");
            lock (s.Gate)
            {
                var order = s.Orders.FirstOrDefault(o => o.ID == posted.ID);
                if (order == null) return Fail(404, "no such order");
                var table = s.FindTable(order.TableID, order.ObjectID);
                var open = table == null ? null : s.OpenOrder(table);
                if (posted.IsOpen && open != null && open != order)
                    return Fail(409, $"table already has open order {open.ID}");
                bool wasOpen = order.IsOpen;
                order.Guests = posted.Guests;
                order.Status = posted.Status;
                order.Note = posted.Note;
                if (wasOpen && !order.IsOpen)
                {
                    order.ClosedDateTime = DateTime.Now;
                }
                return Ok(order);
            }
        });

        app.MapPost("/api/restaurant/addorderdetails", async (HttpRequest r) =>
        {
            var posted = await Body<List<OrderLine>>(r);
            if (posted == null || posted.Contains(null)) return Fail(400, "list of order lines expected");
            if (posted.Count == 0) return Ok(posted);
            int orderId = posted[0].OrderID;
            if (posted.Any(l => l.OrderID != orderId)) return Fail(400, "all lines must belong to one order");
            lock (s.Gate)
            {
                var order = s.Orders.FirstOrDefault(o => o.ID == orderId);
                if (order == null) return Fail(404, "no such order");
                if (order.Status != 1) return Fail(409, "order is not open or is pre-billed");
                var stored = s.LinesOf(orderId);
                if (posted.Any(l => l.ID != 0 && !stored.Any(x => x.ID == l.ID)))
                    return Fail(409, "order was changed from another workstation");
                int nextId = s.NextLineId();
                foreach (var line in posted)
                {
                    var known = stored.FirstOrDefault(x => x.ID == line.ID);
                    line.ID = known?.ID ?? nextId++;
                    foreach (var mod in line.Modificators ?? [])
                    {
                        mod.ID = mod.ID == 0 ? nextId++ : mod.ID;
                        mod.OrderID = orderId;
                    }
                    if (known == null)
                    {
                        line.Status = line.Status == 0 ? 1 : line.Status;
                        s.OrderLines.Add(line);
                        continue;
                    }
                    known.Quantity = line.Quantity;
                    known.Note = line.Note;
                    known.Price = line.Price;
                    known.Discount = line.Discount;
                    known.Modificators = line.Modificators;
                }
                return Ok(s.LinesOf(orderId));
            }
        });

        app.MapPost("/api/restaurant/deleteorderdetails", async (HttpRequest r) =>
        {
            var posted = await Body<OrderLine>(r);
            if (posted == null) return Fail(400, "order line expected");
            lock (s.Gate)
            {
                var line = s.OrderLines.FirstOrDefault(l => posted.ID != 0 && l.ID == posted.ID);
                var parent = line != null ? null
                    : s.OrderLines.FirstOrDefault(l => posted.ID != 0 && l.Modificators?.Any(m => m.ID == posted.ID) == true);
                if (line == null && parent == null) return Fail(404, "no such order line");
                var order = s.Orders.FirstOrDefault(o => o.ID == (line ?? parent).OrderID);
                if (order != null && order.Status != 1) return Fail(409, "order is not open or is pre-billed");
                if (line != null)
                {
                    s.OrderLines.Remove(line);
                    return Ok(line);
                }
                var mod = parent.Modificators.First(m => m.ID == posted.ID);
                parent.Modificators.Remove(mod);
                return Ok(mod);
            }
        });

        app.MapPost("/api/restaurant/addlog", async (HttpRequest r) =>
        {
            var log = await Body<LogEntry>(r);
            if (log == null) return Fail(400, "log entry expected");
            lock (s.Gate)
            {
                log.ID = s.Logs.Count + 1;
                s.Logs.Add(log);
                return Ok(log);
            }
        });

        app.MapPost("/api/registration", async (HttpRequest r) =>
        {
            var device = Unwrap(await BodyText(r));
            if (device == null) return Fail(400, "device name expected");
            return Read(() =>
            {
                s.RegisteredDevices.Add(device);
                return Ok(device);
            });
        });

        app.MapPost("/api/restaurant/getcallwaiter", async (HttpRequest r) =>
        {
            var device = Unwrap(await BodyText(r));
            if (device == null) return Fail(400, "device name expected");
            return Read(() =>
            {
                // A call naming a device goes to that device, one naming none to every registered
                // device; DeliveredTo.Add is false the second time, so each goes once per device.
                bool registered = s.RegisteredDevices.Contains(device);
                var calls = s.WaiterCalls
                    .Where(c => (string.IsNullOrWhiteSpace(c.Device) ? registered : c.Device == device) && c.DeliveredTo.Add(device))
                    .Select(c => new
                    {
                        c.Message,
                        c.TableID,
                        Table = s.FindTable(c.TableID, c.ObjectID)?.DisplayName ?? "",
                        c.Type,
                    })
                    .ToList();
                return Ok(calls);
            });
        });

        app.MapPost("/api/saveoperation", async (HttpRequest r) =>
        {
            var objectId = QueryInt(r, "objectid");
            var operType = QueryInt(r, "opertype");
            var operations = await Body<List<Operation>>(r);
            if (objectId == null || operType == null || operations == null || operations.Contains(null))
                return Fail(400, "objectid, opertype and a list of operations expected");
            return Read(() =>
            {
                if (!s.Venues.Any(v => v.ID == objectId)) return Fail(404, "no such venue");
                var batch = new OperationBatch
                {
                    ID = s.SavedOperations.Count + 1,
                    ObjectID = objectId.Value,
                    OperType = operType.Value,
                    Operations = operations,
                };
                s.SavedOperations.Add(batch);
                return Ok(batch);
            });
        });
    }

    static IResult Ok(object value) => Results.Text(JsonSerializer.Serialize(value, Store.Json), JsonType);

    static IResult Fail(int status, string message) => Results.Text(message, "text/plain; charset=utf-8", statusCode: status);

    static int? QueryInt(HttpRequest r, string name) => int.TryParse(r.Query[name], out var v) ? v : null;

    static bool QueryBool(HttpRequest r, string name) => bool.TryParse(r.Query[name], out var v) && v;

    static async Task<string> BodyText(HttpRequest r)
    {
        using var reader = new StreamReader(r.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    /// <summary>The posted JSON as T, or null when it is missing or malformed.</summary>
    static async Task<T> Body<T>(HttpRequest r) where T : class
    {
        try
        {
            return JsonSerializer.Deserialize<T>(await BodyText(r), Store.Json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Peels JSON string layers: "\"Pixel 7\"" and "Pixel 7" (quoted) both give Pixel 7.</summary>
    static string Unwrap(string body)
    {
        var text = body?.Trim();
        while (!string.IsNullOrEmpty(text) && text[0] == '"')
        {
            try
            {
                text = JsonSerializer.Deserialize<string>(text)?.Trim();
            }
            catch (JsonException)
            {
                break;
            }
        }
        return string.IsNullOrWhiteSpace(text) ? null : text;
    }
}

/// <summary>A running service; dispose to stop it.</summary>
public sealed class BackOfficeHost : IAsyncDisposable
{
    internal BackOfficeHost(WebApplication app, Store store, string address)
    {
        App = app;
        Store = store;
        Address = address;
    }

    public WebApplication App { get; }
    public Store Store { get; }

    /// <summary>"127.0.0.1:PORT", without http://, as the app's Settings.ipPort takes it.</summary>
    public string Address { get; }
    public string Url => "http://" + Address;

    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }
}
