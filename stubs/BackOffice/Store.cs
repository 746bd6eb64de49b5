// Stand-in for the restaurant's back-office REST service, which cannot be had here.
// The in-memory data, seeded from a JSON data file; nothing is ever written back.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BackOffice;

/// <summary>
/// Everything the service holds. Lists are public so tests can assert on them; take
/// <see cref="Gate"/> (lock) when touching them while requests may be running.
/// </summary>
public sealed class Store
{
    /// <summary>camelCase out, case-insensitive in, numbers from strings allowed, Cyrillic unescaped.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    [JsonIgnore]
    public object Gate { get; } = new();

    /// <summary>The data set's name, reported as "Initial Catalog" by /api/checksettings.</summary>
    public string Name { get; set; } = "BackOffice";
    public List<Venue> Venues { get; set; } = [];
    public List<Table> Tables { get; set; } = [];
    public List<User> Users { get; set; } = [];
    public List<Good> Goods { get; set; } = [];
    public List<GoodModifier> Modifiers { get; set; } = [];
    public List<Menu> Menus { get; set; } = [];
    public List<MenuGroup> MenuGroups { get; set; } = [];
    public List<MenuGood> MenuGoods { get; set; } = [];
    public List<string> PositionsNotes { get; set; } = [];
    public List<Order> Orders { get; set; } = [];

    /// <summary>Top-level order lines; modifier lines live in their Modificators.</summary>
    public List<OrderLine> OrderLines { get; set; } = [];
    public List<WaiterCall> WaiterCalls { get; set; } = [];
    public HashSet<string> RegisteredDevices { get; set; } = [];
    public List<LogEntry> Logs { get; set; } = [];
    public List<OperationBatch> SavedOperations { get; set; } = [];

    public static Store Load(string dataFile) => Parse(File.ReadAllText(dataFile));

    public static Store Parse(string json)
    {
        // Lists missing from the file keep their empty initialisers.
        var s = JsonSerializer.Deserialize<Store>(json, Json) ?? new Store();
        s.WaiterCalls.ForEach(c => c.DeliveredTo ??= []);
        return s;
    }

    /// <summary>The table by ID; objectId 0 means any venue.</summary>
    public Table FindTable(int tableId, int objectId) =>
        Tables.FirstOrDefault(t => t.ID == tableId && (objectId == 0 || t.ObjectID == objectId));

    /// <summary>The table's open order (status 1 or 2), or null.</summary>
    public Order OpenOrder(Table t) =>
        Orders.FirstOrDefault(o => o.IsOpen && o.TableID == t.ID && o.ObjectID == t.ObjectID);

    public List<OrderLine> LinesOf(int orderId) => OrderLines.Where(l => l.OrderID == orderId).ToList();

    /// <summary>Next free line ID, counting modifier lines too.</summary>
    public int NextLineId() =>
        OrderLines.SelectMany(l => (l.Modificators ?? []).Append(l)).Select(l => l.ID).DefaultIfEmpty().Max() + 1;

    /// <summary>A table as the app's TablesItems, with its order state computed now.</summary>
    public object TableStatus(Table t)
    {
        var order = OpenOrder(t);
        int status = order == null ? 0 : order.Status == 2 ? 3 : OrderLines.Any(l => l.OrderID == order.ID) ? 2 : 1;
        return new
        {
            t.ID,
            t.ObjectID,
            t.DisplayName,
            t.Location,
            t.Price,
            OrderID = order?.ID ?? 0,
            UserName = order == null ? "" : Users.FirstOrDefault(u => u.ID == order.UserID)?.DisplayName ?? "",
            isOrder = order != null,
            OrdStatus = status,
        };
    }

    /// <summary>The menus with their groups and each group's goods, as the app's MenuItems.</summary>
    public List<object> MenuView(bool groupImages, bool goodImages) => Menus.Select(m => (object)new
    {
        m.ID,
        m.Name,
        m.Note,
        Groups = MenuGroups.Where(g => g.MenuID == m.ID).Select(g => new
        {
            g.ID,
            g.Name,
            g.MenuID,
            g.ParentID,
            g.Color,
            g.FontColor,
            ImageData = groupImages ? g.ImageData : null,
            ListGoods = MenuGoods.Where(x => x.MenuGroupID == g.ID)
                .Select(x => Goods.FirstOrDefault(good => good.ID == x.GoodID))
                .Where(good => good != null)
                .Select(good => good.Copy(goodImages))
                .ToList(),
        }).ToList(),
    }).ToList();
}
