/*
 * Lists goods on a page and adds a tapped good to the order held in Settings.allInfo. Tapping an
 * image button or a label makes the same choice: a good with rows in GoodsModifiers opens a popup
 * of its modifier goods, and any other good is added directly. Closing the popup adds one line for
 * the parent good that holds a child line for each modifier with a positive LabelQuantity. Each
 * addition then saves a log message.
 */
using ZalmeTro.Models;
using DravoVo.ItemsData;
using DravoVo.Methods;
using RestSharp;

namespace DravoVo.Views;

public partial class ShowGood : ContentPage {
    /// <summary>
    /// AddGoodModifiers sets this list and currentGoodModifiers, and btnCloseModifiers_Clicked
    /// reads both, so the popup must be opened before it is closed.
    /// </summary>
    private List<GoodsItems> listModifiers = new List<GoodsItems>();
    private GoodsItems currentGoodModifiers;

    public ShowGood(List<GoodsItems> goodsItems) {
        InitializeComponent();

        listGoods.ItemsSource = goodsItems;
    }

    void LongVibration(int duration = 2000) => Vibration.Default.Vibrate(duration);

    private void btnGood_Clicked(object sender, EventArgs e) {
        LongVibration(100);
        ImageButton btn = (ImageButton)sender;
        GoodsItems good = (GoodsItems)btn.BindingContext;
        if (good == null) {
            return;
        }

        if (Settings.allInfo.GoodsModifiers.Any(x => x.GoodID == good.ID)) {
            AddGoodModifiers(good);
        }
        else {
            AddGood(good);
        }

    }

    private async void AddGood(GoodsItems good) {
        // Only a matching line with Status 1 is reused, so tapping the same good twice raises its
        // quantity instead of adding a second line; new lines go to index 0, newest first.
        OrdersDetails itemExists = Settings.allInfo.tmpOrderDetails.FirstOrDefault(x => x.GoodID == good.ID && x.Status == 1);
        if (itemExists == null) {
            OrdersDetails tmpOrderDetail = new OrdersDetails(good, Settings.allInfo.tmpOrder);
            Settings.allInfo.tmpOrderDetails.Insert(0, tmpOrderDetail);
        }
        else {
            itemExists.Good = good;
            itemExists.Quantity++;
        }

        ApplicationLog log = new ApplicationLog();
        log.Message = $"В заказ №[{Settings.allInfo.tmpOrder.DocNumber}] промежуточный №[{Settings.allInfo.tmpOrder.SecondNumber}] добавлена позиция [{good.DisplayName}].";

        await MethodExecute.SaveLogAsync(log);
    }

    private async void AddGoodModifiers(GoodsItems good) {
        currentGoodModifiers = good;
        // Modifier IDs are looked up as GoodsItems IDs; for example, rows (5,12) and (5,14) show
        // goods 12 and 14 for good 5.
        List<int> listmodID = Settings.allInfo.GoodsModifiers.Where(x => x.GoodID == good.ID).Select(x => x.ModifierID).ToList();
        listModifiers = Settings.allInfo.GoodsItems.Where(x => listmodID.Contains(x.ID)).ToList();
        // These items come from Settings.allInfo.GoodsItems, so counts from an earlier popup would
        // otherwise remain.
        foreach (GoodsItems item in listModifiers) {
            item.LabelQuantity = 0;
        }

        PopupModifiers.IsOpen = true;
        listView.ItemsSource = listModifiers;
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e) {
        LongVibration(100);
        Label label = (Label)sender;
        GoodsItems good = (GoodsItems)label.BindingContext;
        if (good == null) {
            return;
        }

        if (Settings.allInfo.GoodsModifiers.Any(x => x.GoodID == good.ID)) {
            AddGoodModifiers(good);
        }
        else {
            AddGood(good);
        }
    }

    private async void btnCloseModifiers_Clicked(object sender, EventArgs e) {
        List<OrdersDetails> listOrdersDetails = new List<OrdersDetails>();
        foreach (GoodsItems item in listModifiers) {
            // Unselected modifiers are skipped, but the parent line is still added even with no
            // children, and it is never merged with an existing line.
            if (item.LabelQuantity > 0) {
                OrdersDetails tmpOrderDetail = new OrdersDetails(item, Settings.allInfo.tmpOrder, currentGoodModifiers.ID);
                listOrdersDetails.Add(tmpOrderDetail);
            }
        }

        OrdersDetails od = new OrdersDetails(currentGoodModifiers, Settings.allInfo.tmpOrder, listOrdersDetails);
        Settings.allInfo.tmpOrderDetails.Insert(0, od);

        ApplicationLog log = new ApplicationLog();
        log.Message = $"В заказ №[{Settings.allInfo.tmpOrder.DocNumber}] промежуточный №[{Settings.allInfo.tmpOrder.SecondNumber}] добавлена позиция [{currentGoodModifiers.DisplayName}].";

        await MethodExecute.SaveLogAsync(log);

        PopupModifiers.IsOpen = false;
    }
}
