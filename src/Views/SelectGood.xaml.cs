/*
 * Lists goods held in shared settings state by binding the page directly to that collection;
 * Cancel simply pops back.
 */
using DravoVo.Properties;

namespace DravoVo.Views;

public partial class SelectGood : ContentPage
{
    public string barcodeNew = string.Empty;
    public SelectGood()
	{
		InitializeComponent();
        this.BindingContext = Settings.allInfo.GoodsItems;

    }

    void Cancel(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }
}
