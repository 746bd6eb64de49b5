/*
 * Main restaurant page that keeps the waiter screen hidden behind a password or settings popup
 * until the service answers and a user logs in. It then loads objects, tables, goods, menu,
 * modifiers and notes into the shared Settings.allInfo. A tapped table either opens its existing
 * order or creates a new one, and the order is handed to OrderPage through the tmp fields of
 * Settings.allInfo. Reloads run on return to the page, on pull-to-refresh and after saving
 * settings. While the page is visible, a loop polls the server every ten seconds and shows each
 * new message as an alert with a vibration.
 */
using System.ComponentModel;
using DravoVo.ItemsData;
using DravoVo.Methods;
using DravoVo.Properties;

namespace DravoVo;

public partial class MainPageRestaurant : ContentPage
{
    /// <summary>
    /// Read by PopupPassword_Closing to cancel popup closing; it is set true before a popup that
    /// must stay open is shown, and false just before code closes one itself.
    /// </summary>
    bool isNoClosed = false;
    /// <summary>
    /// Re-entry guard shared by ButtonSaveSettings_Clicked and BtnTestConnect_Clicked, so while one
    /// runs a second tap on either returns at once.
    /// </summary>
    bool isExecuting = false;

    public MainPageRestaurant()
	{
		InitializeComponent();
        
        NavigationPage.SetHasBackButton(this, false);

        // Settings.allInfo starts with empty goods and menu lists until GetAllData replaces them
        // with server data.
        Settings.allInfo = new();
        Settings.allInfo.GoodsItems = new();
        Settings.allInfo.MenuItems = new();

        // When nothing is saved yet, the address is empty and the object ID is 1.
        Settings.ipPort = Preferences.Get("ipPort","");
        Settings.ObjectID = Preferences.Get("ObjectID", 1);
    }

    /// <summary>
    /// Set to false by the first Appearing, which it skips, so the Appearing handler loads data only
    /// when returning from another page, whether Loaded comes before or after it.
    /// </summary>
    private bool isEntrance = true;

    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
        // Both branches hide the main layout and keep the opened popup from closing. With a
        // working service the user must log in; otherwise the settings popup opens with the
        // current address so it can be corrected.
        if(Settings.IsSettings)
        {
            tlpMain.IsVisible = false;
            isNoClosed = true;
            PopupPassword.IsOpen = true;
        }
        else
        {
            isNoClosed = true;
            tlpMain.IsVisible = false;
            await DisplayAlert("Нет связи с сервисом", "", "ОK");
            tbIP.Text = Settings.ipPort;
            PopupSettings.IsOpen = true;
        }
    }
    private async Task GetAllData()
    {
        // The object is resolved before the other loads. Example: a saved ObjectID of 5 that is
        // missing from the returned list falls back to the first object's ID.
        Settings.allInfo.ObjectDict = await DravoVo.Methods.MethodExecute.GetListObjects();
        Settings.CurrentObject = Settings.allInfo.ObjectDict.FirstOrDefault(x => x.ID == Settings.ObjectID);
        if (Settings.CurrentObject == null)
        {
            Settings.ObjectID = Settings.allInfo.ObjectDict.FirstOrDefault().ID;
            Settings.CurrentObject = Settings.allInfo.ObjectDict.FirstOrDefault(x => x.ID == Settings.ObjectID);
        }
        listTables.ItemsSource = await DravoVo.Methods.MethodExecute.GetListTables();



        Settings.allInfo.GoodsItems = await DravoVo.Methods.MethodExecute.GetGoods();
        
        Settings.allInfo.MenuItems = await DravoVo.Methods.MethodExecute.GetMenu();
        
        Settings.allInfo.GoodsModifiers = await DravoVo.Methods.MethodExecute.GetModifiers();

        Settings.allInfo.PositionsNotes = await DravoVo.Methods.MethodExecute.GetPositionsNotes();

        // The layout is shown even when a load returned null; only a null menu produces a warning.
        tlpMain.IsVisible = true;
        listTables.IsEnabled = true;
        if (Settings.allInfo.MenuItems == null)
        {
            await DisplayAlert("Меню не было подгружено.", "Для продолжения работы необходимо открыть  программу TeltaRex UNO на ПК и настроить меню", "ОK");
        }
    }

    private async void btnChangeUser_Clicked(object sender, EventArgs e)
    {
        await Methods.MethodExecute.SaveLogAsync(new() { Message = "Выбрана смена пользователя" });
        tlpMain.IsVisible = false;
        isNoClosed = true;
        PopupPassword.IsOpen = true;
    }


    private void btnSettings_Clicked(object sender, EventArgs e)
    {
        isNoClosed = true;
        tlpMain.IsVisible = false;
        PopupSettings.IsOpen = true;
        tbIP.Text = Settings.ipPort;
    }

    private async void btnApplyPassword_Clicked(object sender, EventArgs e)
    {
        // Service availability is checked before the password lookup.
        if (!Settings.IsSettings)
        {
            await DisplayAlert("Нет связи с сервисом", "", "ОK");
            return;
        }
        // The user is looked up by the typed password alone; null means no match.
        UsersItems user = await DravoVo.Methods.MethodExecute.GetUsers(tbPassword.Text);
        if (user != null)
        {
            lblSelectUser.Text = $"Пользователь: " + user.DisplayName;
            Settings.CurrentUser = user;
            isNoClosed = false;
            // isNoClosed is cleared on the line before, so the Closing handler lets this close go
            // through.
            PopupPassword.IsOpen = false;
            tbPassword.Text =String.Empty;
            await Methods.MethodExecute.SaveLogAsync(new() { Message = $"Пользователь [{user.DisplayName}] выполнил вход" });

            IndicatorShow(true);
            
            await GetAllData();

            IndicatorShow(false);
            
            // The settings picker is filled after login so the popup can later change the object.
            pickerObjectSettings.ItemsSource = Settings.allInfo.ObjectDict;
            pickerObjectSettings.ItemDisplayBinding = new Binding("DisplayName");
            if (Settings.allInfo.ObjectDict != null)
            {
                pickerObjectSettings.SelectedItem = Settings.allInfo.ObjectDict.FirstOrDefault(x => x.ID == Settings.CurrentObject.ID);
            }
            // Only roles below 3 may open settings, e.g. RoleID 1 or 2 enables the button and 3
            // disables it.
            btnSettings.IsEnabled = user.RoleID < 3;

            await Methods.MethodExecute.SaveLogAsync(new() { Message = $"Текущий объект [{Settings.CurrentObject.DisplayName}]" });
            await Methods.MethodExecute.RegistrationPCAsync();
        }
        else
        {
            await DisplayAlert(Lang.Внимание, Lang.ВозможноПарольВведенНеверно, "ОK");
        }

    }

    private async void ButtonSaveSettings_Clicked(object sender, EventArgs e)
    {
        if(isExecuting)
        {
            return;
        }

        isExecuting = true;

        // The typed address is assigned before IsSettings is read. It is saved to Preferences only
        // after that check passes.
        Settings.ipPort = tbIP.Text;

        if (!Settings.IsSettings)
        {
            isExecuting = false;
            await DisplayAlert(Lang.Внимание, Lang.ВозможноНетСвязиССервером, "ОK");
            return;
        }
        Preferences.Set("ipPort", Settings.ipPort);

        // Without a loaded and selected object, the handler returns and leaves the settings popup
        // open.
        if (pickerObjectSettings.ItemsSource != null && pickerObjectSettings.SelectedItem != null)
        {
            Settings.CurrentObject = (ObjectItems)pickerObjectSettings.SelectedItem;
            Preferences.Set("ObjectID", Settings.CurrentObject.ID);
            Settings.ObjectID = Settings.CurrentObject.ID;
        }
        else
        {
            isExecuting=false;
            return;
        }

        isExecuting = false;
        // A CurrentUser ID of 0 is treated as no login yet. isNoClosed is released so the settings
        // popup can close, then set again so the password popup that replaces it cannot be
        // dismissed.
        if (Settings.CurrentUser.ID == 0)
        {
            isNoClosed = false;
            PopupSettings.IsOpen = false;

            tlpMain.IsVisible = false;
            isNoClosed = true;
            PopupPassword.IsOpen = true;
        }
        else
        {
            isNoClosed = false;
            PopupSettings.IsOpen = false;

            // With a logged-in user, saving reloads all data for the newly chosen object.
            IndicatorShow(true);

            await GetAllData();

            IndicatorShow(false);
        }
    }

    private async void BtnTestConnect_Clicked(object sender, EventArgs e)
    {
        if (isExecuting)
        {
            return;
        }

        isExecuting = true;

        // Centers the indicator before the check runs.
        activityIndicator.HorizontalOptions= LayoutOptions.Center;
        activityIndicator.VerticalOptions = LayoutOptions.Center;

        Settings.ipPort = tbIP.Text;

        // On either failure path, the layout and settings popup are made visible again and the
        // loading indicator is stopped, so the user can retry.
        if (!Settings.IsSettings)
        {
            await DisplayAlert(Lang.Внимание, Lang.ВозможноНетСвязиССервером, "ОK");
            isExecuting = false;
            tlp.IsVisible = true;
            activityIndicatorGetData.IsRunning = false;
            activityIndicatorGetData.IsVisible = false;
            PopupSettings.IsVisible = true;
            return;
        }

        Settings.allInfo.ObjectDict = await DravoVo.Methods.MethodExecute.GetListObjects();
        if (Settings.allInfo.ObjectDict == null)
        {
            isExecuting = false;
            await DisplayAlert(Lang.Внимание, Lang.ВозниклаОшибкаПриЗагрузкеДанных, "ОK");
            tlp.IsVisible = true;
            activityIndicatorGetData.IsRunning = false;
            activityIndicatorGetData.IsVisible = false;
            PopupSettings.IsVisible = true;
            return;
        }

        // The guard is released before the success alert, so the alert does not block further
        // taps.
        isExecuting = false;  
        await DisplayAlert(Lang.Внимание, "Подключение прошло успешно", "ОK");
        pickerObjectSettings.IsEnabled = true;
        pickerObjectSettings.ItemsSource = Settings.allInfo.ObjectDict;
        pickerObjectSettings.ItemDisplayBinding = new Binding("DisplayName");
        // Preselects the object saved earlier; if it is not in the new list, nothing is selected.
        pickerObjectSettings.SelectedItem = Settings.allInfo.ObjectDict.FirstOrDefault(x => x.ID == Settings.ObjectID);
    }

    private void ButtonSaveObject_Clicked(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// The screen lock and the loading indicator run for the whole load. The user label and table
    /// list are hidden meanwhile and come back when it ends.
    /// </summary>
    private void IndicatorShow(bool isShow)
    {
        AppService.LockScreen(isShow);
        activityIndicatorGetData.IsRunning = isShow;
        activityIndicatorGetData.IsVisible = isShow;

        lblSelectUser.IsVisible= !isShow;
        listTables.IsVisible = !isShow;
    }

    private async void btnTable_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (!Settings.IsSettings)
            {
                await DisplayAlert("Нет связи с сервисом", "", "ОK");
                return;
            }

            // The table comes from the tapped button's BindingContext. It is then refreshed from
            // the server, so the OrderID used below is current.
            var t = (sender as Button).BindingContext as TablesItems;
            if (t == null)
            {
                return;
            }

            t = await MethodExecute.GetStatusTable(t.ID, t.OrderID);
            if (t == null)
            {
                return;
            }    

            await MethodExecute.SaveLogAsync(new() { Message = $"Выбран стол [{t.DisplayName}], ID [{t.ID}]" });

            List<ZalmeTro.Models.OrdersDetails> ordersDetails = new();
            ItemsData.Orders order=new();

            // A nonzero OrderID means the table already has an open order.
            if (t.OrderID != 0)
            {
                ordersDetails =  await DravoVo.Methods.MethodExecute.GetOrdersDetails(t.OrderID.ToString());
                foreach (var od in ordersDetails)
                {
                    // Each detail line and each modifier gets its Good object by matching GoodID
                    // against the cached goods; an ID missing from the cache leaves Good null.
                    od.Good = Settings.allInfo.GoodsItems.FirstOrDefault(x => x.ID == od.GoodID);
                    if (od.Modificators != null)
                    {
                        foreach (var m in od.Modificators)
                        {
                            m.Good = Settings.allInfo.GoodsItems.FirstOrDefault(x => x.ID == m.GoodID);
                        }
                    }
                }

                order = await DravoVo.Methods.MethodExecute.GetOrder(t.OrderID.ToString());

                // OrderPage reads the table, order and details from these shared fields, so they
                // must be set before the push.
                Settings.allInfo.tmpTable = t;
                Settings.allInfo.tmpOrder = order;
                Settings.allInfo.tmpOrderDetails = ordersDetails;

                await MethodExecute.SaveLogAsync(new() { Message = $"Выбран заказ № [{order.DocNumber}], промежуточный № [{order.SecondNumber}] для просмотра и/или редактирования" });

                await Navigation.PushAsync(new OrderPage());
            }
            else
            {
                // A new order is tied to the current user, the tapped table and the current
                // object.
                Orders newOrder = new() { UserID = Settings.CurrentUser.ID, TableID = t.ID, ObjectID = Settings.ObjectID };
                order = await DravoVo.Methods.MethodExecute.SaveOrderAsync(newOrder);
                if (order == null)
                {
                    await DisplayAlert(Lang.Внимание, Lang.СозданиеЗаказаПрошлоСОшибкойПродолжениеНевозможно, "ОК");
                    await Navigation.PopAsync();
                    return;
                }

                // A new order starts with an empty detail list.
                ordersDetails = new List<ZalmeTro.Models.OrdersDetails>();
                Settings.allInfo.tmpTable = t;
                Settings.allInfo.tmpOrder = order;
                Settings.allInfo.tmpOrderDetails = ordersDetails;

                await MethodExecute.SaveLogAsync(new() { Message = $"Создан заказ № [{order.DocNumber}], промежуточный № [{order.SecondNumber}] " });

                await Navigation.PushAsync(new OrderPage());
            }
        }
        catch (Exception ex)
        {
            // Any exception in the table flow ends with the generic data-loading alert.
            await DisplayAlert(Lang.Внимание, Lang.ВозниклаОшибкаПриЗагрузкеДанных, "ОK");
        }

    }

    private void PopupPassword_Closing(object sender, CancelEventArgs e)
    {
        // While isNoClosed is true, every attempt to close the popup is cancelled.
        e.Cancel = isNoClosed;
    }

    private async void ContentPage_Appearing(object sender, EventArgs e)
    {
        // Appearing also fires when OrderPage or AboutPage is popped, so returning reloads table
        // states and reference data.
        if(isEntrance) { isEntrance = false; return; }
        IndicatorShow(true);
        await GetAllData();
        IndicatorShow(false);
    }

    private async void btnRefresh_Clicked(object sender, EventArgs e)
    {
        // Clears the RefreshView's own spinner right away; IndicatorShow provides the progress
        // display instead.
        if (sender is Microsoft.Maui.Controls.RefreshView refreshView)
        {
            refreshView.IsRefreshing = false;
        }
        
        IndicatorShow(true);
        if (!Settings.IsSettings)
        {
            await DisplayAlert("Нет связи с сервисом", "", "ОK");
            IndicatorShow(false);
            return;
        }

        await GetAllData();

        IndicatorShow(false);
    }

    private async void btnAbout_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Views.AboutPage());
    }


    // Укажите интервал опроса в секундах
    private const int PollingIntervalInSeconds = 10;

    // Токен для прекращения опроса
    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// A new token source is created on every appearance, and the loop is started without being
    /// awaited, so it runs alongside the page until OnDisappearing cancels the token.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        _cancellationTokenSource = new CancellationTokenSource();
        StartPollingServerAsync(_cancellationTokenSource.Token);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Остановка опроса, если страница больше не видна
        _cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Errors from a poll are swallowed, so one failed request does not stop the loop. Cancelling
    /// during the pause ends the loop, because the delay's cancellation exception is thrown outside
    /// the try.
    /// </summary>
    private async Task StartPollingServerAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Ваш код для опроса сервера и получения новых сообщений
                await PollServerForNewMessagesAsync();
            }
            catch (Exception ex)
            {
            }

            // Пауза перед следующим опросом
            await Task.Delay(TimeSpan.FromSeconds(PollingIntervalInSeconds), cancellationToken);
        }
    }

    private async Task PollServerForNewMessagesAsync()
    {
        // Each returned message is handled in order.
        var messages= await Methods.MethodExecute.GetNewMessagesAsync();

        foreach (var notification in messages)
        {
            // The alert has to run on the UI thread. Awaiting the dispatch means each message's
            // alert is closed before the next one is shown.
            await Dispatcher.DispatchAsync(async () =>
            {
                // Vibrates for 500 ms, overriding the 2000 ms default, before the alert appears.
                LongVibration(500);

                await DisplayAlert(notification.Table, notification.Message, "ОK");
            });

        }
    }

    private void LongVibration(int duration= 2000)
    {
        Vibration.Default.Vibrate(duration);
    }

    private void PopupSettings_Opening(object sender, CancelEventArgs e)
    {
        // The picker is disabled when it has no source or no objects were loaded. When ItemsSource
        // is null, the short-circuit skips the ObjectDict check.
        if (pickerObjectSettings.ItemsSource == null || !Settings.allInfo.ObjectDict.Any())
        {
            pickerObjectSettings.IsEnabled = false;
        }
    }

    private void btnCloseNotification_Clicked(object sender, EventArgs e)
    {
        PopupNotification.IsOpen = false;
    }
}
