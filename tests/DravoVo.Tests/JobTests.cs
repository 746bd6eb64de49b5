using System.Globalization;
using System.Reflection;
using BackOffice;
using DravoVo.ItemsData;
using DravoVo.Methods;
using PhoneStandIn;
using Xunit;

namespace DravoVo.Tests;

/// <summary>One test a job of the app (J1-J18), driven through the device as a waiter would.</summary>
public class JobTests
{
    /// <summary>
    /// These are the brace forms in which TouchScreen's Line prints a label's or layout's
    /// background colour, and they are used to check the status colours of tables and tabs.
    /// </summary>
    const string Green = "{#228B22}", Orange = "{#FF8C00}", Red = "{#FF0000}";

    [Fact]
    public async Task J01_Start_without_a_service_asks_for_settings_and_with_one_for_a_password()
    {
        await using var s = await Session.Start(saved: false);
        // With saved: false there are no stored settings, so the start reports no connection to
        // the service, and accepting that alert opens the settings popup.
        Assert.Contains("alert: Нет связи с сервисом |  [ОK]", s.Output);
        Assert.Contains("popup: PopupSettings open", s.Do("accept"));
        // CurrentUICulture is per thread, so it is read on the UI thread through OnUi.
        Assert.Equal("ru-RU", s.OnUi(() => Thread.CurrentThread.CurrentUICulture.Name));
        Assert.Equal(AppTheme.Dark, s.OnUi(() => Application.Current.UserAppTheme));

        // Writes the preferences the app reads on start, the test service's address and venue 1,
        // so the restart finds a service and asks for a password.
        File.WriteAllText(Phone.PreferencesFile, $"{{\"ipPort\":\"{s.Service.Address}\",\"ObjectID\":\"1\"}}");
        s.Restart();
        Assert.Contains("popup: PopupPassword open", s.Output);
        // Output holds every line since the first start, so a count of 1 means the restart printed
        // no alert of its own.
        Assert.Equal(1, s.Output.Count(l => l.StartsWith("alert:")));
        // Nothing loads before somebody signs in.
        Assert.Null(Settings.allInfo.ObjectDict);
    }

    [Fact]
    public async Task J02_Settings_test_the_address_fill_the_venues_and_are_kept()
    {
        // A service without venues makes the address test report a load error. This session is
        // disposed before the next one starts, because Settings and Phone are static.
        await using (var noVenues = await Session.Start(saved: false, data: seed => seed["Venues"] = null))
        {
            noVenues.Do("accept", $"type tbIP {noVenues.Service.Address}");
            Assert.Contains("alert: Внимание | Возникла ошибка при загрузке данных [ОK]", noVenues.Do("tap Тест"));
        }

        await using var s = await Session.Start(saved: false);
        // Port 1 on the local host has no service, so the test button warns that the server may be
        // unreachable.
        s.Do("accept", "type tbIP 127.0.0.1:1");
        Assert.Contains("alert: Внимание | Возможно нет связи с сервером [ОK]", s.Do("tap Тест"));
        s.Do("accept", $"type tbIP {s.Service.Address}", "tap Тест", "accept");
        Assert.Contains("pickerObjectSettings: <Основной зал> of Основной зал, Летняя веранда", s.Show());

        // With no venue chosen (index -1), saving keeps the popup open. Choosing index 1 closes it
        // and opens the password popup.
        Assert.DoesNotContain("popup: PopupSettings closed", s.Do("pick pickerObjectSettings -1", "tap Сохранить"));
        var saved = s.Do("pick pickerObjectSettings 1", "tap Сохранить");
        Assert.Equal(new[] { "popup: PopupSettings closed", "popup: PopupPassword open" }, saved.Where(l => l.StartsWith("popup:")));

        // Only the lines printed after the restart are checked, so the no-connection alert from
        // the first start doesn't count.
        int before = s.Output.Count;
        s.Restart();
        Assert.DoesNotContain(s.Output.Skip(before), l => l.Contains("Нет связи"));
        s.SignIn();
        // Picker index 1 is the venue with ID 2, which has 2 tables.
        Assert.Equal(2, Settings.CurrentObject.ID);
        Assert.Contains("listTables: 2 rows", s.Show());
    }

    [Fact]
    public async Task J03_Sign_in_knows_the_password_loads_the_venue_and_registers_the_device()
    {
        await using var s = await Session.Start();
        Assert.Contains("alert: Внимание | Возможно пароль введен неверно [ОK]", s.Do("type tbPassword 9999", "tap Вход"));
        // Run trims the line, so "type tbPassword " reaches Execute with nothing after the name
        // and clears the field. An empty password is refused like a wrong one, and "done" signs in
        // as the button does.
        Assert.Contains("alert: Внимание | Возможно пароль введен неверно [ОK]", s.Do("accept", "type tbPassword ", "done tbPassword"));
        s.Do("accept", "type tbPassword 2222", "done tbPassword");
        var screen = s.Show();
        Assert.Contains("Пользователь: Иван Смирнов", screen);
        // The user signed in with 2222 can't open the settings, while the user with 1111 can (see
        // the toolbar check below).
        Assert.Contains("Настройки (disabled)", screen);
        Assert.Contains("listTables: 5 rows", screen);
        // These counts are the test service's data; J17 reads the same counts through
        // MethodExecute.GetListItems.
        Assert.Equal(8, Settings.allInfo.GoodsItems.Count);
        Assert.Equal(2, Settings.allInfo.MenuItems.Count);
        Assert.Equal(2, Settings.allInfo.GoodsModifiers.Count);
        Assert.Equal(5, Settings.allInfo.PositionsNotes.Count);
        Assert.Contains(s.Store.Logs, l => l.Message == "Пользователь [Иван Смирнов] выполнил вход" && l.MachineName == "test-phone");
        Assert.Contains("test-phone", s.Store.RegisteredDevices);
    }

    [Fact]
    public async Task J03_Sign_in_without_a_menu_on_the_service_warns_and_the_menu_page_says_so()
    {
        // An empty Menus array makes sign-in warn that the menu was not loaded, and the + button
        // on an order then opens a page that says so.
        await using var s = await Session.Start(data: d => d["Menus"] = new System.Text.Json.Nodes.JsonArray());
        s.SignIn();
        Assert.Contains(s.Output, l => l.StartsWith("alert: Меню не было подгружено. |"));
        Assert.Contains("page: Меню не загружено", s.Do("accept", "item listTables 0", "tap +"));
    }

    [Fact]
    public async Task J04_Tables_show_their_status_colours_reload_and_the_user_can_change()
    {
        await using var s = await Session.Start();
        s.SignIn();
        var screen = s.Show();
        Assert.Contains($"0: [Стол 1] | {Green}", screen);
        Assert.Contains($"1: [Стол 2] | Иван Смирнов {Orange}", screen);
        Assert.Contains($"2: [Стол 3] | Иван Смирнов {Red}", screen);
        Assert.Contains($"3: [Стол 4] | Анна Петрова {Red}", screen);

        // Setting order 101 to status 0 on the service frees table 2, which the refresh button
        // then shows green.
        s.Locked(st => st.Orders.First(o => o.ID == 101).Status = 0);
        s.Do("tap btnRefresh");
        Assert.Contains($"1: [Стол 2] | {Green}", s.Show());
        s.Locked(st => st.Orders.First(o => o.ID == 99).Status = 1);
        // Setting IsRefreshing on the UI thread stands in for a pull to refresh. "wait 0" sleeps
        // for no time but, like every command, returns only when the app is idle, so the reload
        // has finished.
        s.OnUi(() => s.Device.CurrentPage.GetVisualTreeDescendants().OfType<RefreshView>().Single().IsRefreshing = true);
        s.Do("wait 0");
        Assert.Contains($"4: [Стол 5] | Иван Смирнов {Orange}", s.Show());

        Assert.Contains("popup: PopupPassword open", s.Do("tap Сменить пользователя"));
        Assert.Contains(s.Store.Logs, l => l.Message == "Выбрана смена пользователя");
        s.SignIn("1111");
        screen = s.Show();
        Assert.Contains("Пользователь: Анна Петрова", screen);
        // After signing in with 1111, Настройки has no "(disabled)", so settings access follows
        // the user.
        Assert.Contains("toolbar: btnRefresh | Сменить пользователя | Настройки | О программе", screen);
    }

    [Fact]
    public async Task J05_Opening_a_table_loads_its_order_or_creates_one()
    {
        await using var s = await Session.Start();
        s.SignIn();
        Assert.Contains("page: Стол 3 Заказ 12", s.Do("item listTables 2"));
        Assert.Contains("Пицца Маргарита / 📌Сыр моцарелла * 1 / 📌Соус барбекю * 2", s.Show());
        s.Do("tap Сохранить");

        // Table 1 has no open order, so opening it creates one on the service with user ID 2,
        // second number 14 and this device's name.
        Assert.Contains("page: Стол 1 Заказ 14", s.Do("item listTables 0"));
        var order = s.Store.Orders.Single(o => o.TableID == 1 && o.Status == 1);
        Assert.Equal((2, 14, "test-phone"), (order.UserID, order.SecondNumber, order.MachineName));
        Assert.Contains(s.Store.Logs, l => l.Message.StartsWith("Создан заказ №"));
    }

    [Fact]
    public async Task J06_The_order_page_lists_lines_with_costs_and_a_pre_billed_order_refuses_edits()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2");
        var screen = s.Show();
        Assert.Contains("== Стол 3 Заказ 12 ==", screen);
        // The footer sums the columns: quantities 1 + 2 = 3.00 and costs 760 + 576 = 1,336.00.
        Assert.Contains("Товар | Кол-во | Ст-ть | Примечание\n" +
            "Пицца Маргарита / 📌Сыр моцарелла * 1 / 📌Соус барбекю * 2 | 1.00 | 760.00 | Острое|Без лука\n" +
            "Борщ | 2.00 | 576.00\n" +
            "3.00 | 1,336.00", screen);
        // Back on the order page stays on it; Сохранить is what returns to the tables.
        Assert.DoesNotContain(s.Do("back"), l => l.StartsWith("page:"));
        s.Do("tap Сохранить");

        const string refused = "alert: Выдан пречек | Редактирование заказа невозможно [OK]";
        // Table 4's order is pre-billed. Opening it alerts, and each edit (guests, adding goods,
        // either swipe, the long press) gives the same alert, while its 2 lines stay unchanged on
        // the service.
        Assert.Contains(refused, s.Do("item listTables 3"));
        foreach (var edit in new[] { "tap Гостей", "tap +", "row dgvOperations 0 end", "row dgvOperations 0 start", "row dgvOperations 0 longpress" })
            Assert.Contains(refused, s.Do("accept", edit));
        s.Do("accept");
        Assert.Equal(2, s.Store.LinesOf(103).Count);
        Assert.Contains("== Стол 4 Заказ 13 ==", s.Show());
    }

    [Fact]
    public async Task J07_Guests_step_wrap_validate_and_update_the_order()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2", "tap Гостей");
        Assert.Contains("tbCurrentQuantity: [4]", s.Show());
        // Guests step around 1..255: + on 255 gives 1, and - on 1 gives 255.
        s.Do("type tbCurrentQuantity 255", "tap btnPlus");
        Assert.Contains("tbCurrentQuantity: [1]", s.Show());
        s.Do("tap btnMinus");
        Assert.Contains("tbCurrentQuantity: [255]", s.Show());

        s.Do("type tbCurrentQuantity 300");
        // 300 is outside that range, so saving alerts, keeps the popup open and leaves the order's
        // 4 guests.
        Assert.Contains("alert: Внимание | Проверьте введенное значение [ОК]", s.Do("tap ButtonSave"));
        Assert.Contains("popup PopupChangeQuantity:", s.Show());
        Assert.Equal(4, s.Store.Orders.First(o => o.ID == 102).Guests);

        Assert.Contains("popup: PopupChangeQuantity closed", s.Do("accept", "type tbCurrentQuantity 3", "tap ButtonSave"));
        // The toolbar item after + shows the new guest count.
        Assert.Contains("toolbar: + | 3", s.Show());
        Assert.Equal(3, s.Store.Orders.First(o => o.ID == 102).Guests);
        Assert.Contains(s.Store.Logs, l => l.Message.StartsWith("Изменено количество гостей в заказе №[1102]"));
    }

    [Fact]
    public async Task J08_A_line_quantity_steps_reverts_bad_input_and_is_set()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2", "row dgvOperations 0 start");
        Assert.Contains("tbCurrentQuantity: [1]", s.Show());
        // Letters, zero and a negative number each revert the field to its last good value, 1.
        s.Do("type tbCurrentQuantity abc", "type tbCurrentQuantity 0", "type tbCurrentQuantity -2");
        Assert.Contains("tbCurrentQuantity: [1]", s.Show());
        s.Do("tap btnPlus", "tap btnPlus", "tap btnMinus", "done tbCurrentQuantity");
        // The steps go 1, 2, 3, 2, then done sets quantity 2. The expected 1,350.00 matches 2 ×
        // 590 for the pizza plus 70 + 2 × 50 for its modifiers (from 760 at quantity 1 and 690
        // with two sauces in J14), so the modifier cost is not multiplied by the quantity.
        Assert.Contains("Соус барбекю * 2 | 2.00 | 1,350.00", s.Show());
        Assert.Contains(s.Store.Logs, l => l.Message.StartsWith("Изменено количество в позиции [Пицца Маргарита"));

        // A cleared field closes the popup unchanged and leaves the next popup stepping by 1.
        s.Do("row dgvOperations 0 start", "type tbCurrentQuantity ", "tap ButtonSave", "row dgvOperations 0 start", "tap btnPlus");
        // The reopened popup starts at the saved 2, and one + gives 2 + 1 = 3.
        Assert.Contains("tbCurrentQuantity: [3]", s.Show());
    }

    [Fact]
    public async Task J09_Deleting_a_line_asks_and_deletes_it_on_the_service()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2");
        Assert.Contains("alert: Удалить позицию? | Внимание, действие необратимо [ОК/Отмена]", s.Do("row dgvOperations 1 end"));
        s.Do("cancel");
        Assert.Contains("Борщ", s.Show());
        s.Do("row dgvOperations 1 end", "accept");
        Assert.DoesNotContain("Борщ", s.Show());
        Assert.DoesNotContain(s.Store.LinesOf(102), l => l.ID == 1004);
        Assert.Contains(s.Store.Logs, l => l.Message.StartsWith("Удалена позиция [Борщ"));
    }

    [Fact]
    public async Task J10_Notes_tick_the_line_own_add_a_typed_one_and_are_stored_with_the_tag()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2");
        // The borscht line is cooked or served, so its long press refuses. The pizza line's long
        // press opens the notes with its own two notes ticked.
        Assert.Contains("alert: Позиция приготовлена или выдана | Редактирование заказа невозможно [OK]", s.Do("row dgvOperations 1 longpress"));
        s.Do("accept", "row dgvOperations 0 longpress");
        var screen = s.Show();
        Assert.Contains("0: [ ] | Без соли\n    1: [x] | Острое\n    2: [x] | Без лука", screen);
        // Ticking row 0 and typing a note adds the note, ticked, as row 5 after the 5 preset
        // notes.
        s.Do("check listView 0", "type tbNote Без сыра", "done tbNote");
        Assert.Contains("5: [x] | Без сыра", s.Show());
        s.Do("tap Применить");
        // The applied notes are joined with | and shown after the tag mark.
        Assert.Contains("| 🏷Без соли|Острое|Без лука|Без сыра", s.Show());
        Assert.Contains(s.Store.Logs, l => l.Message.StartsWith("Изменено примечание к позиции"));

        // Reopening the notes shows the applied ones as ticked rows, and no row shows the tagged
        // joined text as a note.
        s.Do("row dgvOperations 0 longpress");
        screen = s.Show();
        Assert.Contains("0: [x] | Без соли", screen);
        Assert.DoesNotContain("] | 🏷", screen);
    }

    [Fact]
    public async Task J11_Saving_sends_the_lines_is_refused_after_another_workstation_and_annuls_an_empty_order()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 2", "row dgvOperations 0 start", "type tbCurrentQuantity 3", "done tbCurrentQuantity");
        Assert.Contains("page: Выберите стол", s.Do("tap Сохранить"));
        Assert.Equal(3, s.Store.LinesOf(102).Single(l => l.ID == 1001).Quantity);

        s.Do("item listTables 2");
        s.Locked(st => st.OrderLines.RemoveAll(l => l.ID == 1004));
        Assert.Contains("alert: Создание заказа прошло с ошибкой | Заказ был изменен с другого рабочего места, сохранение изменений невозможно [ОК]", s.Do("tap Сохранить"));
        s.Do("accept");

        // Order 101 on table 2 has no lines, so saving offers to annul it. Cancel leaves status 1
        // and returns to the tables; accept sets status 0, and the table turns green.
        Assert.Contains(s.Do("item listTables 1", "tap Сохранить"), l => l.StartsWith("alert: В заказе нет позиций. Аннулировать заказ? |"));
        Assert.Contains("page: Выберите стол", s.Do("cancel"));
        Assert.Equal(1, s.Store.Orders.First(o => o.ID == 101).Status);
        s.Do("item listTables 1", "tap Сохранить", "accept");
        Assert.Equal(0, s.Store.Orders.First(o => o.ID == 101).Status);
        Assert.Contains($"1: [Стол 2] | {Green}", s.Show());
    }

    [Fact]
    public async Task J12_The_menu_shows_a_tab_per_menu_and_a_group_opens_its_goods()
    {
        await using var s = await Session.Start();
        s.SignIn();
        Assert.Contains("page: Выберите группу", s.Do("item listTables 0", "tap +"));
        var screen = s.Show();
        // Each tab header's background colour is printed before its text: orange for the selected
        // tab (marked *), green for the other.
        Assert.Contains($"tabs: *{Orange} | Основное меню | {Green} | Бар", screen);
        Assert.Contains("0: Супы и салаты {#008000}\n  1: [picture] | Пицца {#228B22}", screen);
        s.Do("tab 1");
        screen = s.Show();
        Assert.Contains($"tabs: {Green} | Основное меню | *{Orange} | Бар", screen);
        Assert.Contains("0: Горячие напитки", screen);

        Assert.Contains("page: Выберите товар", s.Do("item listGroups 0"));
        Assert.Contains("0: Чай чёрный", s.Show());
        s.Do("back", "tab 0");
        // A group row opens its goods whether "item" taps the row's first tappable element or
        // names btnGoodGroup.
        Assert.Contains("page: Выберите товар", s.Do("item listGroups 1 btnGoodGroup"));
        Assert.Contains("0: Пицца Маргарита", s.Show());
    }

    [Fact]
    public async Task J13_Tapping_a_good_adds_a_line_or_one_more()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 0", "tap +", "item listGroups 0", "item listGoods 0");
        // The first tap adds a line of 1. A second tap on the same good raises that line to 2
        // rather than adding another, and the order then shows 2 × 320 = 640.
        Assert.Contains("0: [picture] | Борщ {#008000} | 1.00 * ¤320.00", s.Show());
        s.Do("item listGoods 0");
        Assert.Contains("Борщ {#008000} | 2.00 * ¤320.00", s.Show());
        Assert.Equal(2, s.Store.Logs.Count(l => l.Message.EndsWith("добавлена позиция [Борщ].")));
        Assert.Contains("page: Стол 1 Заказ 14", s.Do("back", "back"));
        Assert.Contains("Борщ | 2.00 | 640.00", s.Show());
    }

    [Fact]
    public async Task J14_A_good_with_modifiers_is_added_with_the_chosen_ones()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("item listTables 0", "tap +", "item listGroups 1");
        // This good has modifiers, so tapping it opens a popup instead of adding the line at once.
        Assert.Contains("popup: PopupModifiers open", s.Do("item listGoods 0"));
        s.Do("item listView 0 btnMinus", "item listView 1 btnPlus", "item listView 1 btnPlus");
        Assert.Contains("0: {#000000} | Сыр моцарелла | [-] | 0 | [+]\n    1: {#000000} | Соус барбекю | [-] | 2 | [+]", s.Show());
        s.Do("tap Применить", "back", "back");
        Assert.Contains("Пицца Маргарита / 📌Соус барбекю * 2 | 1.00 | 690.00", s.Show());

        s.Do("tap Сохранить");
        var line = s.Store.LinesOf(104).Single();
        var modifier = Assert.Single(line.Modificators);
        // Only the modifier with quantity 2 is saved; the one stepped down to 0 is left out. Its
        // ReferenceID equals the line's GoodID, 3.
        Assert.Equal((3, 11, 2m, 3), (line.GoodID, modifier.GoodID, modifier.Quantity, modifier.ReferenceID));
    }

    [Fact]
    public async Task J15_Waiter_calls_alert_on_the_tables_page_only()
    {
        await using var s = await Session.Start();
        s.SignIn();
        // The call is added on the service. After 10.5 seconds on the tables page, the device has
        // vibrated and shown the call as an alert.
        s.Locked(st => { st.WaiterCalls.Add(new WaiterCall { ID = 1, TableID = 3, Type = 1, Message = "Гость зовёт официанта" }); return 0; });
        var printed = s.Do("wait 10.5");
        Assert.Contains("vibrate: 500 ms", printed);
        Assert.Contains("alert: Стол 3 | Гость зовёт официанта [ОK]", printed);

        s.Do("accept", "item listTables 2");
        // While an order page is open, a new call gives no alert and isn't marked as delivered to
        // any device.
        s.Locked(st => { st.WaiterCalls.Add(new WaiterCall { ID = 2, TableID = 1, Type = 1, Message = "Счёт", Device = "test-phone" }); return 0; });
        Assert.DoesNotContain(s.Do("wait 10.5"), l => l.StartsWith("alert:"));
        Assert.Empty(s.Store.WaiterCalls[1].DeliveredTo);
    }

    [Fact]
    public async Task J16_About_shows_the_version_and_build_date_and_opens_the_links()
    {
        await using var s = await Session.Start();
        s.SignIn();
        s.Do("tap О программе");
        var version = typeof(Settings).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        // The informational version has "+build" followed by a yyyyMMddHHmmss stamp. Adding 6, the
        // length of "+build", starts the substring at the stamp, whose day appears in the about
        // text.
        var built = DateTime.ParseExact(version[(version.IndexOf("+build") + 6)..], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        Assert.Contains($"Версия: 1.0.0  ({built:dd.MM.yyyy})", s.Show());
        Assert.Contains("open: https://vendor.example/", s.Do("tap Перейти на сайт https://vendor.example"));
        Assert.Contains("open: https://icons8.com/", s.Do("tap Разные иконки https://icons8.com"));
    }

    [Fact]
    public async Task J17_The_public_calls_reach_the_service()
    {
        await using var s = await Session.Start();
        // These calls go to the service through MethodExecute and Settings directly, with nobody
        // signed in on the screen.
        Assert.True(await MethodExecute.CheckConnectionAsync());
        Assert.Equal("Restaurant", Settings.DataBaseNameTmp);
        Assert.True(MethodExecute.GetCheckSettings());

        await Settings.GetListObjects();
        Assert.Equal(new[] { "Основной зал", "Летняя веранда" }, Settings.listObject.Select(o => o.DisplayName));
        await Settings.GetUserAsync("1111");
        Assert.Equal("Анна Петрова", Settings.CurrentUser.DisplayName);
        // An unknown password leaves CurrentUser with ID 0 rather than null.
        await Settings.GetUserAsync("0000");
        Assert.Equal(0, Settings.CurrentUser.ID);

        var all = await MethodExecute.GetListItems();
        Assert.Equal((8, 2, 2, 2, 5), (all.GoodsItems.Count, all.GoodsModifiers.Count, all.MenuItems.Count, all.ObjectDict.Count, all.PositionsNotes.Count));

        // Venue index 1 (ID 2) is accepted. The unknown venue 99 makes the save return false, so
        // the store holds only the first save.
        Settings.CurrentObject = Settings.listObject[1];
        var operation = new OperationsMobile(new Operations { GoodID = 4, OperType = 2, CurrentQuantity = 2, PriceOut = 120.5m, PriceIn = 60 });
        Assert.True(await MethodExecute.SaveOperationsAsync(new List<OperationsMobile> { operation }, 2));
        Settings.CurrentObject = new ObjectItems { ID = 99 };
        Assert.False(await MethodExecute.SaveOperationsAsync(new List<OperationsMobile> { operation }, 2));
        var saved = s.Store.SavedOperations.Single();
        Assert.Equal((2, 2), (saved.ObjectID, saved.OperType));
        // Decimals reach the service with five decimal places in invariant culture: 2 as 2.00000
        // and 120.5 as 120.50000.
        Assert.Equal(("2.00000", "120.50000", "60.00000"), (saved.Operations[0].Quantity.ToString(CultureInfo.InvariantCulture),
            saved.Operations[0].PriceOut.ToString(CultureInfo.InvariantCulture), saved.Operations[0].Pricein.ToString(CultureInfo.InvariantCulture)));
    }

    [Fact]
    public async Task J18_The_goods_list_screen_shows_every_good_and_closes()
    {
        await using var s = await Session.Start();
        s.SignIn();
        // The goods screen is pushed straight onto the navigation stack, on the UI thread.
        s.OnUi(() => s.Device.Window.Page.Navigation.PushAsync(new Views.SelectGood()));
        var screen = s.Show();
        Assert.Contains("== Выберите товар ==\nТовар | По факту | Прих. цена | Продажная цена", screen);
        Assert.Contains("Пицца Маргарита | 590.00", screen);
        // 1 + 8 is the header line plus one line for each of the 8 goods loaded at sign-in.
        Assert.Equal(1 + 8, screen.Split('\n').Count(l => l.Contains(" | ")));
        Assert.Contains("page: Выберите стол", s.Do("tap Закрыть"));
    }
}
