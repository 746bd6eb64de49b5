/*
 * Shows one table's order in a grid sorted by line status and lets the user re-note, re-count or
 * delete lines, set the guest count, and save or cancel the order on leaving. Data moves through
 * the Settings.allInfo temp fields: Appearing builds the page model from them, the menu button
 * writes the model back before opening the menu, and saving clears them before popping. Popup
 * handlers act on curOd, the row last picked by a gesture. One quantity popup serves both guests
 * and line quantity, with different handlers hooked when it opens. In pre-check status each
 * editing entry point alerts and stops.
 */
using DevExpress.Maui.Controls;
using DevExpress.Maui.DataGrid;
using DevExpress.Maui.Editors;
using ZalmeTro.Models;
using DravoVo.ItemsData;
using DravoVo.Methods;
using DravoVo.Properties;
using DravoVo.Views;
using System.Data;
namespace DravoVo;

public partial class OrderPage : ContentPage
{
	/// <summary>
	/// Page model rebuilt on every Appearing from the shared temp fields.
	/// </summary>
	PageViewModel pvm;
	/// <summary>
	/// Order line last picked by a long-press or swipe; the note and quantity popups write to it.
	/// </summary>
	OrdersDetails curOd;
	/// <summary>
	/// Checkable copy of the shared note list for the open note popup, rebuilt on each long-press.
	/// </summary>
	List<PositionsNotes> listnotes;
	public OrderPage()
	{
		InitializeComponent();
		NavigationPage.SetHasBackButton(this, false);
	}

	protected override void OnAppearing()
	{

	}
	private void LongVibration(int duration = 2000)
	{
		Vibration.Default.Vibrate(duration);
	}

	/// <summary>
	/// Returning true consumes the system back press, so the page is left only through
	/// Button_Clicked, which saves or cancels and clears the temp fields.
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
        return true;
	}

	/// <summary>
	/// Without service settings it only alerts and stays. A pre-checked order is dropped unsaved.
	/// An empty order asks whether to cancel it or keep it empty. Otherwise the lines are saved,
	/// and a false result is reported with an alert. Each path past the first clears the temp order
	/// and lines, then pops.
	/// </summary>
	private async void Button_Clicked(object sender, EventArgs e)
    {
		IndicatorShow(true);
		if (!Settings.IsSettings)
        {
			IndicatorShow(false);
			await DisplayAlert("Нет связи с сервисом", string.Empty, "ОK");
			return;
        }
		if(pvm.Table.OrdStatus == OrderStatus.Precheque)
        {
			Settings.allInfo.tmpOrder = null;
			Settings.allInfo.tmpOrderDetails = null;
			await this.Navigation.PopAsync();
			IndicatorShow(false);
			return;
        }

		if (!Settings.allInfo.tmpOrderDetails.Any())
		{
			IndicatorShow(false);
            bool cancelOrder = await DisplayAlert("В заказе нет позиций. Аннулировать заказ?", "При нажатии кнопки [Да] заказ будет аннулирован. При нажатии кнопки [Нет] заказ будет сохранен пустым", "Да", "Нет");
            if (cancelOrder)
			{
				IndicatorShow (true);
                ApplicationLog log = new ApplicationLog();
				log.Message = $"Аннулирован заказ № [{Settings.allInfo.tmpOrder.DocNumber}], промежуточный № [{Settings.allInfo.tmpOrder.SecondNumber}] ";
				await MethodExecute.SaveLogAsync(log);
					
                // Cancellation is recorded, after the log entry, by setting Status to 0 and
                // sending the order through UpdateOrderAsync.
                Settings.allInfo.tmpOrder.Status = 0;
                    await MethodExecute.UpdateOrderAsync(Settings.allInfo.tmpOrder);
            }
        }
		else
		{
			var result = await MethodExecute.SaveOrderDetailsAsync(Settings.allInfo.tmpOrderDetails);
			if(!result)
			{
				IndicatorShow(false);
				await DisplayAlert("Создание заказа прошло с ошибкой", "Заказ был изменен с другого рабочего места, сохранение изменений невозможно", "ОК");
                ApplicationLog log = new ApplicationLog();
                log.Message = $"Сохранен заказ № [{Settings.allInfo.tmpOrder.DocNumber}], промежуточный № [{Settings.allInfo.tmpOrder.SecondNumber}] ";
                await MethodExecute.SaveLogAsync(log);
			}
			else
            {
                ApplicationLog log = new ApplicationLog();
                log.Message = $"Сохранен заказ № [{Settings.allInfo.tmpOrder.DocNumber}], промежуточный № [{Settings.allInfo.tmpOrder.SecondNumber}] ";
                 await MethodExecute.SaveLogAsync(log);
                IndicatorShow(false);
            }
		}
		// Reached after a save, a failed save, a cancel or keeping an empty order, so none of this
		// order stays in the shared fields once the page is popped.
		Settings.allInfo.tmpOrder = null;
		Settings.allInfo.tmpOrderDetails = null;
		    IndicatorShow(false);
		await this.Navigation.PopAsync();
    }


    /// <summary>
    /// While busy the screen is locked and the spinner shown, with the grid and save button hidden
    /// so nothing can be tapped during an await; false reverses all of it.
    /// </summary>
    void IndicatorShow(bool isShow)
    {
        AppService.LockScreen(isShow);
        activityIndicatorGetData.IsRunning = isShow;
        activityIndicatorGetData.IsVisible = isShow;
        dgvOperations.IsVisible = !isShow;
        btnSave.IsVisible = !isShow;
    }

    /// <summary>
    /// Runs on every appearance, including the return from the menu page, so the model and grid are
    /// rebuilt from whatever the temp fields hold. The screen lock set here is released in
    /// ContentPage_Disappearing.
    /// </summary>
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        AppService.LockScreen(true);
        pvm = new PageViewModel(Settings.allInfo.tmpTable, Settings.allInfo.tmpOrder, Settings.allInfo.tmpOrderDetails);
        base.BindingContext = pvm;
        dgvOperations.ItemsSource = null;
        dgvOperations.ItemsSource = pvm.OrdersDetails.OrderBy(x => x.Status);
    }

    private void ContentPage_Disappearing(object sender, EventArgs e)
    {
        AppService.LockScreen(false);
    }

    /// <summary>
    /// Opens the note popup only when the order is not pre-checked and the line's Status is 1;
    /// other statuses alert. Example: note "🏷A|B" gives entries A and B, which are added to the
    /// shared list if new, and the popup lists every shared note with A and B checked.
    /// </summary>
    private void dgvOperations_LongPress(object sender, DataGridGestureEventArgs e)
    {
		if (pvm.Table.OrdStatus == OrderStatus.Precheque)
		{
			DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
			return;
        }
        listnotes = new List<PositionsNotes>();
		if (e.Item == null)
			return;
		curOd = (OrdersDetails)e.Item;
		if (curOd.Status != 1)
		{
			DisplayAlert("Позиция приготовлена или выдана", "Редактирование заказа невозможно", "OK");
			return;
		}
		string note = curOd.Note;
		bool havenote = !string.IsNullOrWhiteSpace(note);
		// A note is stored as the tag glyph and entries joined by '|'; the glyph is dropped, and entries
		// not yet in the shared note list are added so they appear as options.
		string[]  strnotes = havenote? note.Replace("🏷", "").Split('|') : null;
		if (strnotes != null)
		{ 
			foreach (string s in strnotes)
			{
				if (!Settings.allInfo.PositionsNotes.Contains(s))
				{
					Settings.allInfo.PositionsNotes.Add(s);
				}
			}
		}
        foreach (var item in Settings.allInfo.PositionsNotes)
        {
			PositionsNotes p = new PositionsNotes();
			if(havenote)
			p.isChecked = strnotes.Contains(item);
			p.Note = item;
			listnotes.Add(p);
        }
		PopupNotes.IsOpen = true;
		listView.ItemsSource = listnotes;
    }

    /// <summary>
    /// Builds the note from the checked entries in list order: A and C checked gives "🏷A|C", and
    /// none checked gives the glyph alone. A change is logged with the old and new text before
    /// curOd.Note is set.
    /// </summary>
    private async void btnCloseNote_Clicked(object sender, EventArgs e)
    {
        if (curOd == null || listnotes == null)
        {
			return;
        }
		string newNote = "🏷" + string.Join('|', listnotes.Where(x=>x.isChecked).Select(x=>x.Note).ToArray());
		if (newNote != curOd.Note)
		{
			ApplicationLog m = new ApplicationLog();
			m.Message = $"Изменено примечание к позиции [{curOd.GoodName}] на [{newNote}]. Старое примечание [{curOd.Note}]";
			await MethodExecute.SaveLogAsync(m);
		}

        curOd.Note = newNote;
        PopupNotes.IsOpen = false;
        dgvOperations.ItemsSource = null;
        dgvOperations.ItemsSource = pvm.OrdersDetails.OrderBy(x=>x.Status);
    }

    private void tbNote_Completed(object sender, EventArgs e)
    {
		if(string.IsNullOrWhiteSpace(tbNote.Text)) return;
		// A typed note is added checked and also kept in the shared list for later rows; a note
		// already listed is only checked.
		var known = listnotes.FirstOrDefault(x => x.Note == tbNote.Text);
		if (known != null) known.isChecked = true;
		else
		{
			listnotes.Add(new PositionsNotes() { isChecked = true, Note = tbNote.Text });
			Settings.allInfo.PositionsNotes.Add(tbNote.Text);
		}
		tbNote.Text = string.Empty;
		listView.ItemsSource = null;
		listView.ItemsSource = listnotes;
    }

    /// <summary>
    /// Writes the current model back to the temp fields before pushing the menu page, so that page
    /// sees the same order and lines; Appearing on return rebuilds the model from them.
    /// </summary>
    private async void btnShowMenu_Clicked(object sender, EventArgs e)
    {
		if (pvm.Table.OrdStatus == OrderStatus.Precheque)
		{
			DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
			return;
        }
        Settings.allInfo.tmpOrder = pvm.Order;
        Settings.allInfo.tmpOrderDetails = pvm.OrdersDetails;
		await this.Navigation.PushAsync(new ShowMenu());
    }

    /// <summary>
    /// A guest count of 0 is shown and stored as 1. The guest plus, minus and Closing handlers
    /// hooked here are removed by PopupChangeQuantityGuests_Closing once a valid value is entered.
    /// </summary>
    private void btnShowguests_Clicked(object sender, EventArgs e)
    {
        if (pvm.Table.OrdStatus == OrderStatus.Precheque)
        {
            DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
            return;
        }

        lblGoodName.Text = string.Empty;
		lblChangeQtty.Text = "Количество гостей";
		if (pvm.Order.Guests == 0)
		{
			pvm.Order.Guests = 1;
		}
		tbCurrentQuantity.Text = pvm.Order.Guests.ToString();
        PopupChangeQuantity.IsOpen = true;
        btnPlus.Clicked += btnPlusGuests_Clicked;
        btnMinus.Clicked += btnMinusGuests_Clicked;

		PopupChangeQuantity.Closing += PopupChangeQuantityGuests_Closing;

    }

    /// <summary>
    /// Keeps the popup open through e.Cancel until the text parses as a byte above 0. It then logs
    /// the change, stores it on the order, shows it on the guests button and sends the order with
    /// UpdateOrderAsync.
    /// </summary>
    private async void PopupChangeQuantityGuests_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!byte.TryParse(tbCurrentQuantity.Text, out byte quantity))
		{
			e.Cancel = true;
            DisplayAlert(@Lang.Внимание, @Lang.ПроверьтеВведенноеЗначение, "ОК");
            return;
		}
        if (quantity <= 0 || quantity > 255)
        {
            e.Cancel = true;
            DisplayAlert(@Lang.Внимание, @Lang.ПроверьтеВведенноеЗначение, "ОК");
            return;
        }

		ApplicationLog log = new ApplicationLog();
		log.Message = $"Изменено количество гостей в заказе №[{pvm.Order.DocNumber}] промежуточный №[{pvm.Order.SecondNumber}] на [{quantity}].";
		await MethodExecute.SaveLogAsync(log);

		pvm.Order.Guests = quantity;
		btnShowguests.Text = pvm.Order.Guests.ToString();
		await MethodExecute.UpdateOrderAsync(pvm.Order);

        PopupChangeQuantity.Closing -= PopupChangeQuantityGuests_Closing;
        btnPlus.Clicked -= btnPlusGuests_Clicked;
        btnMinus.Clicked -= btnMinusGuests_Clicked;
    }

    private async void PopupChangeQuantity_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
		// The handlers are unhooked first, so a non-number, which skips the update but still closes
		// the popup, leaves none of them for the next popup.
		PopupChangeQuantity.Closing -= PopupChangeQuantity_Closing;

		btnPlus.Clicked -= btnPlusQuantity_Clicked;
        btnMinus.Clicked -= btnMinusQuantity_Clicked;
		if (!decimal.TryParse(tbCurrentQuantity.Text,out decimal d1)) return;
		// The line is changed on the model only and logged; no save call is made here. Text of 0
		// or less has already been reverted by tbCurrentQuantity_TextChanged.
		curOd.Quantity = d1;

		ApplicationLog log = new ApplicationLog();
		log.Message = $"Изменено количество в позиции [{curOd.GoodName}] в заказе №[{pvm.Order.DocNumber}] промежуточный №[{pvm.Order.SecondNumber}] на [{d1}].";
		await MethodExecute.SaveLogAsync(log);

		dgvOperations.ItemsSource = null;
		dgvOperations.ItemsSource = pvm.OrdersDetails.OrderBy(x=>x.Status);
    }

    /// <summary>
    /// Wraps within 1 to 255: 255 becomes 0 before the increment, so 7 gives 8 and 255 gives 1.
    /// </summary>
    private void btnPlusGuests_Clicked(object sender, EventArgs e)
    {
		if (!byte.TryParse(tbCurrentQuantity.Text, out byte quantity)) return;
		if (quantity == 255)
		{
			quantity = 0;
		}
		tbCurrentQuantity.Text = (++quantity).ToString();
    }

    /// <summary>
    /// 1 becomes 0, and decrementing a byte 0 wraps to 255, so 1 gives 255 and 5 gives 4.
    /// </summary>
    private void btnMinusGuests_Clicked(object sender, EventArgs e)
    {
        if (!byte.TryParse(tbCurrentQuantity.Text.ToString(), out byte quantity)) return;
        if (quantity == 1)
        {
            quantity = 0;
        }
        tbCurrentQuantity.Text = (--quantity).ToString();
    }

    private void btnPlusQuantity_Clicked(object sender, EventArgs e)
    {
        if (!decimal.TryParse(tbCurrentQuantity.Text, out decimal quantity)) return;
        tbCurrentQuantity.Text = (++quantity).ToString();
    }

    /// <summary>
    /// Stepping 1 down gives 0, which tbCurrentQuantity_TextChanged puts back to 1.
    /// </summary>
    private void btnMinusQuantity_Clicked(object sender, EventArgs e)
    {
        if (!decimal.TryParse(tbCurrentQuantity.Text, out decimal quantity)) return;
        tbCurrentQuantity.Text = (--quantity).ToString();
    }

    /// <summary>
    /// Closing the popup raises Closing, where the handler hooked for guests or for quantity reads
    /// the text.
    /// </summary>
    private void ButtonSave_Clicked(object sender, EventArgs e)
    {
        PopupChangeQuantity.IsOpen = false;
    }

    /// <summary>
    /// Asks for confirmation, logs, removes the line from the model and redraws the grid. It
    /// deletes on the server only when ID is not 0; a line with ID 0 is removed from the model
    /// only.
    /// </summary>
    private async void DeleteSwipeItem_Tap(object sender, SwipeItemTapEventArgs e)
    {
		if (pvm.Table.OrdStatus == OrderStatus.Precheque)
		{
			await DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
			return;
        }
        if (e.Item == null)
			return;
		curOd = e.Item as OrdersDetails;

		if (!await DisplayAlert("Удалить позицию?", "Внимание, действие необратимо", "ОК", @Lang.Отмена))
			return;
		
			ApplicationLog m = new ApplicationLog();
			m.Message = $"Удалена позиция [{curOd.GoodName}] из заказа №[{pvm.Order.DocNumber}] промежуточный №[{pvm.Order.SecondNumber}].";
			await MethodExecute.SaveLogAsync(m);

			pvm.OrdersDetails.Remove(curOd);
			BindingContext = pvm;
			dgvOperations.ItemsSource = null;
			dgvOperations.ItemsSource = pvm.OrdersDetails.OrderBy(x=> x.Status);
			if(curOd.ID != 0)
             await MethodExecute.DeleteOrderDetailsAsync(curOd);

    }

    /// <summary>
    /// Hooks the quantity Closing, plus and minus handlers, which PopupChangeQuantity_Closing
    /// removes.
    /// </summary>
    private void QuantitySwipeItem_Tap(object sender, SwipeItemTapEventArgs e)
    {
		if (pvm.Table.OrdStatus == OrderStatus.Precheque)
		{
			DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
			return;
        }
        curOd = e.Item as OrdersDetails;
		if (curOd == null)
			return;
		lblChangeQtty.Text = "Изменить количество";
		PopupChangeQuantity.Closing += PopupChangeQuantity_Closing;
		lblGoodName.Text = curOd.GoodName;
		tbCurrentQuantity.Text = curOd.Quantity.ToString();
		PopupChangeQuantity.IsOpen = true;
		btnPlus.Clicked += btnPlusQuantity_Clicked;
		btnMinus.Clicked += btnMinusQuantity_Clicked;

	}

    /// <summary>
    /// Guards the popup text for both uses. Text that fails to parse leaves d at 0, so both
    /// branches restore the old value. Blank text is allowed so the user can retype. Example:
    /// typing "-2" after "3" restores "3".
    /// </summary>
    private void tbCurrentQuantity_TextChanged(object sender, TextChangedEventArgs e)
    {
		if (string.IsNullOrWhiteSpace(e.NewTextValue)) return;
		decimal d = 0;
		if (!decimal.TryParse(e.NewTextValue, out d))
		{
			tbCurrentQuantity.Text = e.OldTextValue;
		}
		if (d <= 0)
		{
			tbCurrentQuantity.Text = e.OldTextValue;
		}
    }

    /// <summary>
    /// Pressing Enter closes the popup just as the save button does, running the hooked Closing
    /// handler.
    /// </summary>
    private void tbCurrentQuantity_Completed(object sender, EventArgs e)
    {
        PopupChangeQuantity.IsOpen = false;
    }

    /// <summary>
    /// Warns once on load that a pre-billed order cannot be edited. Loaded may come before the
    /// Appearing that builds pvm, so the table is then read from the temp field pvm is built from.
    /// </summary>
    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
        if ((pvm?.Table ?? Settings.allInfo.tmpTable).OrdStatus == OrderStatus.Precheque)
        {
            await DisplayAlert("Выдан пречек", "Редактирование заказа невозможно", "OK");
        }
    }
}
