// Stand-in for the restaurant's back-office REST service, which cannot be had here.
// Plain data types of the stand-in; JSON names are camelCase out, case-insensitive in.
using System.Text.Json.Serialization;

namespace BackOffice;

public sealed record Venue(int ID, string DisplayName, int PriceGroupId);

public sealed record Table(int ID, int ObjectID, string DisplayName, string Location, decimal Price);

public sealed record User(int ID, int RoleID, string DisplayName, string Password);

public sealed class Good
{
    public int ID { get; set; }
    public string DisplayName { get; set; }
    public string Code { get; set; }
    public string MeasureMain { get; set; }
    public int GroupID { get; set; }
    public int TypeID { get; set; }
    public int Status { get; set; }
    public decimal? PriceOut { get; set; }

    /// <summary>Signed 32-bit ARGB integer as text, e.g. "-16744448", or null.</summary>
    public string Color { get; set; }
    public string FontColor { get; set; }
    public byte[] ImageData { get; set; }

    public Good Copy(bool withImage)
    {
        var copy = (Good)MemberwiseClone();
        if (!withImage)
        {
            copy.ImageData = null;
        }
        return copy;
    }
}

public sealed record GoodModifier(int ModifierID, int GoodID, decimal Quantity);

public sealed record Menu(int ID, string Name, string Note);

/// <summary>Color and FontColor are signed ARGB numbers here (not text as on goods).</summary>
public sealed record MenuGroup(int ID, string Name, int MenuID, int ParentID, int? Color, int? FontColor, byte[] ImageData);

public sealed record MenuGood(int MenuGroupID, int GoodID);

/// <summary>Status 1 = open, 2 = open and pre-billed, 0 = annulled, anything else closed.</summary>
public sealed class Order
{
    public int ID { get; set; }
    public int DocNumber { get; set; }
    public int SecondNumber { get; set; }
    public int ObjectID { get; set; }
    public int TableID { get; set; }
    public int PartnerID { get; set; }
    public int UserID { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime ClosedDateTime { get; set; }
    public string Address { get; set; }
    public string Note { get; set; }
    public string MachineName { get; set; }
    public byte Status { get; set; }
    public DateTime FromDateTime { get; set; }
    public DateTime ToDateTime { get; set; }
    public byte Guests { get; set; }
    public bool IsPaid { get; set; }

    [JsonIgnore]
    public bool IsOpen => Status is 1 or 2;
}

/// <summary>An order line; its modifiers are lines of the same shape nested in Modificators.</summary>
public sealed class OrderLine
{
    public int ID { get; set; }
    public int OrderID { get; set; }
    public int ReferenceID { get; set; }
    public int GoodID { get; set; }
    public int AttributeID { get; set; }
    public string Mark { get; set; }
    public decimal Quantity { get; set; }
    public decimal? Price { get; set; }
    public decimal Discount { get; set; }
    public string Note { get; set; }
    public int Status { get; set; }
    public List<OrderLine> Modificators { get; set; }
}

public sealed class LogEntry
{
    public int ID { get; set; }
    public string Message { get; set; }
    public string MessageSource { get; set; }
    public int UserID { get; set; }
    public string MachineName { get; set; }
    public DateTime UserRealTime { get; set; }
    public int Status { get; set; }
}

public sealed class Operation
{
    public int ObjectID { get; set; }
    public int OperType { get; set; }
    public decimal Quantity { get; set; }
    public decimal PriceOut { get; set; }
    public decimal Pricein { get; set; }
    public long GoodID { get; set; }
    public int AttributeID { get; set; }
    public int PartnerID { get; set; }
    public int DocNumber { get; set; }
    public int UserID { get; set; }
}

/// <summary>One POST /api/saveoperation: the venue and opertype from the query, the list as posted.</summary>
public sealed class OperationBatch
{
    public int ID { get; set; }
    public int ObjectID { get; set; }
    public int OperType { get; set; }
    public List<Operation> Operations { get; set; } = [];
}

/// <summary>A waiter call; with no Device it goes once to every registered device.</summary>
public sealed class WaiterCall
{
    public int ID { get; set; }
    public int TableID { get; set; }

    /// <summary>Optional: the table's venue when table IDs repeat across venues (0 = any).</summary>
    public int ObjectID { get; set; }
    public int Type { get; set; }
    public string Message { get; set; }
    public string Device { get; set; }
    public HashSet<string> DeliveredTo { get; set; } = [];
}
