/*
 * Wraps the app's calls to its REST backend, built on Settings.apiUrl with RestSharp and
 * Newtonsoft.Json. Blocking methods do the HTTP work and turn non-OK statuses and request
 * exceptions into empty strings, null or false. The async methods run them on the thread pool
 * through Task.Run. Typed getters chain RefreshDataAsync, an empty-body check and JSON
 * deserialization. Table and operation calls read Settings.CurrentObject and status calls read
 * Settings.ObjectID, so these must be set first.
 */
#nullable disable
using System.Net;
using ZalmeTro.Models;
using DravoVo.ItemsData;
using Newtonsoft.Json;
using RestSharp;

namespace DravoVo.Methods;

public static class MethodExecute
{
    /// <summary>
    /// Sends a GET to apiUrl plus controller and hands back the body only on 200 OK. Any other
    /// status or any exception leaves responseContent as the empty string, so callers cannot tell a
    /// failed call from an empty reply.
    /// </summary>
    public static void RefreshData(out string responseContent, string controller)
    {
        responseContent = string.Empty;
        try
        {
            var restClient = new RestClient(Settings.apiUrl + controller);
            var request = new RestRequest();
            request.Timeout = 0;
            request.Method = Method.Get;
            var response = restClient.Get(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return;
            }

            responseContent = response.Content;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Same as the other overload, but each pair in listparam becomes a query parameter, in list
    /// order. An empty list sends none, and a null list throws inside the try, giving an empty
    /// result. Example: [{tableID,"4"}] yields ?tableID=4.
    /// </summary>
    public static void RefreshData(out string responseContent, string controller, List<RequestParameters> listparam)
    {
        responseContent = string.Empty;
        try
        {
            var restClient = new RestClient(Settings.apiUrl + controller);
            var request = new RestRequest();
            foreach (var item in listparam)
            {
                request.AddQueryParameter(item.paramName, item.param);
            }

            request.Timeout = 0;
            request.Method = Method.Get;
            var response = restClient.Get(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return;
            }

            responseContent = response.Content;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Runs the blocking POST on a worker thread; false when the operations were not saved.
    /// </summary>
    public static async Task<bool> SaveOperationsAsync(List<OperationsMobile> listopm, int opertype)
    {
        return await Task.Run(() => SaveOperations(listopm, opertype));
    }

    /// <summary>
    /// Posts the list as JSON with objectid and opertype in the query string; only 200 OK counts as
    /// success, and the reply body is not read.
    /// </summary>
    private static bool SaveOperations(List<OperationsMobile> listopm, int opertype)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/saveoperation", Method.Post);
            request.Timeout = 0;
            // Settings.CurrentObject must be set before this call; a null object throws inside the
            // try and the operations are not sent, which returns false.
            request.AddQueryParameter("objectid", Settings.CurrentObject.ID);
            request.AddQueryParameter("opertype", opertype);
            request.AddJsonBody(listopm);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public static async Task<bool> CheckConnectionAsync()
    {
        return await Task.Run(CheckConnection);
    }

    /// <summary>
    /// Connectivity probe with a 10 second timeout. Returns true on any 200 reply with a non-blank
    /// body, even when no database name is found. As a side effect it stores the catalog name in
    /// Settings.DataBaseNameTmp, or null when the name is absent.
    /// </summary>
    public static bool CheckConnection()
    {
        try
        {
            var restClient = new RestClient(Settings.apiUrl + "/api/checksettings");
            var request = new RestRequest();
            request.Timeout = 10000; //1000*10
            request.Method = Method.Get;
            var response = restClient.Get(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(response.Content))
            {
                return false;
            }

            string dbname = null;
            // Scans the semicolon-separated reply for the exact prefix, spaces included. Example:
            // "Data Source = srv; Initial Catalog = Shop; ..." yields "Shop", while "Initial
            // Catalog=Shop" does not match.
            foreach (var part in response.Content.Split(';'))
            {
                var trimmedPart = part.Trim();

                if (trimmedPart.StartsWith("Initial Catalog = "))
                {
                    dbname = trimmedPart.Substring("Initial Catalog = ".Length);
                    break;
                }
            }

            // Overwritten on every successful probe, so an earlier name is lost when the new reply
            // has none.
            Settings.DataBaseNameTmp = dbname;

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// Runs the blocking overload on the thread pool; result is read only after the await, once the
    /// out value has been written.
    /// </summary>
    public static async Task<string> RefreshDataAsync(string controller)
    {
        string result = string.Empty;
        await Task.Run(() => { RefreshData(out result, controller); });
        return result;
    }

    public static async Task<string> RefreshDataAsync(string controller, List<RequestParameters> listparam)
    {
        string result = string.Empty;
        await Task.Run(() => { RefreshData(out result, controller, listparam); });
        return result;
    }

    /// <summary>
    /// Returns null for an empty body, which also covers a failed request. Otherwise the JSON must
    /// match the list shape, or deserialization throws to the caller. The typed getters below
    /// follow the same pattern.
    /// </summary>
    public static async Task<List<ObjectItems>> GetListObjects()
    {
        var jsonlist = await RefreshDataAsync("/api/objects");
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<ObjectItems>>(jsonlist);
    }

    public static async Task<List<TablesItems>> GetListTables()
    {
        // Needs Settings.CurrentObject set; a null object throws here, before any request is made.
        var jsonlist = await RefreshDataAsync("/api/restaurant/allTables/" + Settings.CurrentObject.ID);
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<TablesItems>>(jsonlist);
    }

    /// <summary>
    /// Sends tableID, objectid and orderiD as query parameters, with the object id taken from
    /// Settings.ObjectID rather than Settings.CurrentObject. Example: table 4, order 17 and object
    /// 2 give ?tableID=4&amp;objectid=2&amp;orderiD=17.
    /// </summary>
    public static async Task<TablesItems> GetStatusTable(int tableID, int orderiD)
    {
        List<RequestParameters> listparam = new List<RequestParameters>();
        var param = new RequestParameters() { param = tableID.ToString(), paramName = "tableID" };
        listparam.Add(param);
        param = new RequestParameters() { param = Settings.ObjectID.ToString(), paramName = "objectid" };
        listparam.Add(param);
        param = new RequestParameters() { param = orderiD.ToString(), paramName = "orderiD" };
        listparam.Add(param);
        var jsonlist = await RefreshDataAsync("/api/restaurant/oneTableStatus", listparam);
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<TablesItems>(jsonlist);
    }

    /// <summary>
    /// Fetches the combined payload into one AllInfo; list properties absent from the JSON stay
    /// null.
    /// </summary>
    public static async Task<AllInfo> GetListItems()
    {
        var jsonlist = await RefreshDataAsync("/api/all");
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<AllInfo>(jsonlist);
    }

    public static async Task<List<GoodsItems>> GetGoods()
    {
        var jsonlist = await RefreshDataAsync("/api/restaurant/allgoods");
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<GoodsItems>>(jsonlist);
    }

    public static async Task<List<GoodsModifiers>> GetModifiers()
    {
        var jsonlist = await RefreshDataAsync("/api/restaurant/allmodifiers");
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<GoodsModifiers>>(jsonlist);
    }

    /// <summary>
    /// Also asks for group and good images, through two query flags set to "true".
    /// </summary>
    public static async Task<List<MenuItems>> GetMenu()
    {
        var listparam = new List<RequestParameters>();
        var param = new RequestParameters() { param = "true", paramName = "isImageGroup" };
        listparam.Add(param);
        param = new RequestParameters() { param = "true", paramName = "isImageGood" };
        listparam.Add(param);
        var jsonlist = await RefreshDataAsync("/api/restaurant/allmenu", listparam);
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        // The server can answer with this exact JSON string instead of a list. It is mapped to
        // null like an empty body, since deserializing it as a list would throw.
        if (jsonlist == "\"Меню видимо не создано\"")
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<MenuItems>>(jsonlist);
    }

    public static async Task<List<string>> GetPositionsNotes()
    {
        var jsonlist = await RefreshDataAsync("/api/restaurant/ordersnote/positions");
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<List<string>>(jsonlist);
    }

    public static async Task<Orders> GetOrder(string orderID)
    {
        var listparam = new List<RequestParameters>();
        var param = new RequestParameters() { param = orderID, paramName = "orderID" };
        listparam.Add(param);
        var jsonlist = await RefreshDataAsync("/api/restaurant/order", listparam);
        if (string.IsNullOrWhiteSpace(jsonlist))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<Orders>(jsonlist);
    }

    /// <summary>
    /// Unlike the other getters, this one also catches deserialization errors, so malformed JSON
    /// gives null too.
    /// </summary>
    public static async Task<List<OrdersDetails>> GetOrdersDetails(string orderID)
    {
        try
        {
            var listparam = new List<RequestParameters>();
            var param = new RequestParameters() { param = orderID, paramName = "orderID" };
            listparam.Add(param);
            var jsonlist = await RefreshDataAsync("/api/restaurant/ordersdetails", listparam);
            if (string.IsNullOrWhiteSpace(jsonlist))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<List<OrdersDetails>>(jsonlist);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Alias for CheckConnection, with the same side effect on Settings.DataBaseNameTmp.
    /// </summary>
    public static bool GetCheckSettings()
    {
        return CheckConnection();
    }
    
    public static async Task<UsersItems> GetUsers(string password)
    {
        // The password is escaped into one path segment, so characters such as '/' or '?' cannot
        // split the route; null becomes an empty segment.
        var jsonusers = await RefreshDataAsync("/api/user/" + Uri.EscapeDataString(password ?? string.Empty));
        if (string.IsNullOrWhiteSpace(jsonusers))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<UsersItems>(jsonusers);
    }

    public static async Task<Orders> SaveOrderAsync(Orders order)
    {
        return await Task.Run(() => { return SaveOrder(order); });
    }

    /// <summary>
    /// Posts the order as JSON and returns the server's version of it from the reply; a non-OK
    /// status or any exception, including malformed reply JSON, gives null.
    /// </summary>
    private static Orders SaveOrder(Orders order)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/restaurant/addorder", Method.Post);
            request.Timeout = 0;
            request.AddJsonBody(order);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<Orders>(response.Content);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    public static async Task<Orders> UpdateOrderAsync(Orders order)
    {
        return await Task.Run(() => { return UpdateOrder(order); });
    }

    /// <summary>
    /// Same flow as SaveOrder, against the update route.
    /// </summary>
    private static Orders UpdateOrder(Orders order)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/restaurant/updateorder", Method.Post);
            request.Timeout = 0;
            request.AddJsonBody(order);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<Orders>(response.Content);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    public static async Task<bool> SaveOrderDetailsAsync(List<OrdersDetails> listord)
    {
        return await Task.Run(() => { return SaveOrderDetails(listord); });
    }

    /// <summary>
    /// Posts all details in one request; returns true only on 200 OK, and the reply body is
    /// ignored.
    /// </summary>
    private static bool SaveOrderDetails(List<OrdersDetails> listord)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/restaurant/addorderdetails", Method.Post);
            request.Timeout = 0;
            request.AddJsonBody(listord);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public static async Task<bool> DeleteOrderDetailsAsync(OrdersDetails ord)
    {
        return await Task.Run(() => { return DeleteOrderDetails(ord); });
    }

    /// <summary>
    /// Posts the single detail to delete as JSON; success means 200 OK, and nothing else is read.
    /// </summary>
    private static bool DeleteOrderDetails(OrdersDetails ord)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/restaurant/deleteorderdetails", Method.Post);
            request.Timeout = 0;
            request.AddJsonBody(ord);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// Wraps GetNewMessages on the thread pool; a null list means the request failed.
    /// </summary>
    public static async Task<List<NotificationModel>> GetNewMessagesAsync()
    {
        return await Task.Run(GetNewMessages);
    }

    public static async Task RegistrationPCAsync()
    {
        await Task.Run(RegistrationPC);
    }

    public static async Task<ApplicationLog> SaveLogAsync(ApplicationLog log)
    {
        return await Task.Run(() => { return SaveLog(log); });
    }

    /// <summary>
    /// Posts the record and returns the server's deserialized reply, or null on a non-OK status or
    /// any exception.
    /// </summary>
    private static ApplicationLog SaveLog(ApplicationLog log)
    {
        RestResponse response = null;
        try
        {
            var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("api/restaurant/addlog", Method.Post);
            request.Timeout = 0;
            request.AddJsonBody(log);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<ApplicationLog>(response.Content);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Posts this device's name, serialized to a JSON string, and reads back a list of
    /// notifications, returning null on any failure. The client is disposed when the method ends.
    /// </summary>
    private static List<NotificationModel> GetNewMessages()
    {
        RestResponse response = null;
        try
        {
            using var restClient = new RestClient(Settings.apiUrl);

            var request = new RestRequest("/api/restaurant/getcallwaiter/", Method.Post);
            request.Timeout = 0;
            string deviceName = Microsoft.Maui.Devices.DeviceInfo.Name;
            var json = JsonConvert.SerializeObject(deviceName, Formatting.Indented);
            request.AddJsonBody(json);
            response = restClient.ExecutePost(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<List<NotificationModel>>(response.Content);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Sends the device name with a 5 second timeout and ignores both the reply and any exception,
    /// so the caller never learns whether it worked.
    /// </summary>
    public static void RegistrationPC()
    {
        try
        {
            string json = JsonConvert.SerializeObject(Microsoft.Maui.Devices.DeviceInfo.Name, Formatting.Indented);

            var restClient = new RestClient(Settings.apiUrl);
            var request = new RestRequest("/api/registration/", Method.Get);
            request.Timeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;
            request.AddHeader("Content-type", "application/json");
            request.AddJsonBody(json);
            var response = restClient.ExecutePost(request);
        }
        catch (Exception ex)
        {
        }
    }
}

/// <summary>
/// One server notification: message text, table id and name, and a numeric type; Table defaults to
/// empty rather than null.
/// </summary>
public class NotificationModel
{
    public string Message { get; set; }
    public int TableID { get; set; }
    public string Table { get; set; } = string.Empty;
    public int Type { get; set; }
}
