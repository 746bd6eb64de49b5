/*
 * Holds the catalogue lists, a working order with its details and table, and the selected menu
 * position, keeping the chosen MenuItems entry's IsSelected flag in step for bound views.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;
using ZalmeTro.Models;

namespace DravoVo.ItemsData;

public class AllInfo : INotifyPropertyChanged
{
	
    private const int UnselectedIndex = -1;

   
    private int selectedIndex = UnselectedIndex;

    public List<GoodsItems> GoodsItems { get; set; }
    public List<GoodsModifiers> GoodsModifiers { get; set; }
    public List<MenuItems> MenuItems { get; set; }
    public List<OrdersDetails> tmpOrderDetails { get; set; }
    public List<ObjectItems> ObjectDict { get; set; }
    public Orders tmpOrder { get; set; }
    public TablesItems tmpTable { get; set; }
    public List<string> PositionsNotes { get; set; }
    
    public int SelectedIndex
    {
	    get { return selectedIndex; }
	    // Unflags the old entry before flagging the new one, and -1 means none. Example: going
	    // from 2 to 5 clears MenuItems[2], sets MenuItems[5], then raises the change; setting the
	    // same index again does nothing.
	    set
	    {
		    if (selectedIndex == value)
		    {
			    return;
		    }

		    if (selectedIndex != UnselectedIndex)
		    {
			    MenuItems[selectedIndex].IsSelected = false;
		    }

		    selectedIndex = value;
		    if (selectedIndex != UnselectedIndex)
		    {
			    MenuItems[selectedIndex].IsSelected = true;
		    }

		    RaisePropertyChanged();
	    }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    void RaisePropertyChanged([CallerMemberName] string caller = "")
    {
	    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
    }
}
