/*
 * Binds the page to the shared Settings.allInfo menu; tapping a group's image or label pushes
 * ShowGood with that group's goods. With no menu items, a splash background and not-loaded title
 * are shown instead.
 */
using DravoVo.ItemsData;

namespace DravoVo.Views;

public partial class ShowMenu : ContentPage
{
   

    public ShowMenu()
	{
		InitializeComponent();
        BindingContext = Settings.allInfo;
        // The null check comes first, so MenuItems is never read on a missing object.
        if (BindingContext == null || Settings.allInfo.MenuItems == null || !Settings.allInfo.MenuItems.Any())
        {
            this.BackgroundImageSource = "splash";
            this.Title = "Меню не загружено";
        }            
    }




    private async void btnGoodGroup_Clicked(object sender,EventArgs e)
    {
        ImageButton button = (ImageButton)sender;
        // A null context just skips navigation; the cast still throws on another type.
        var item = (MenuGroupItems)button.BindingContext;
        if (item == null)
            return;
        await Navigation.PushAsync(new ShowGood(item.ListGoods));
    }
    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Label label = (Label)sender;
        var item = (MenuGroupItems)label.BindingContext;
        if (item == null)
            return;
        await Navigation.PushAsync(new ShowGood(item.ListGoods));
    }
}
