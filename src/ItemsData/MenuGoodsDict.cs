/*
 * Pairs a menu group ID with a good ID, one link per instance.
 */
namespace DravoVo.ItemsData
{
    public class MenuGoodsDict
    {
        public int MenuGroupID { get; set; }
        public int GoodID { get; set; }
    }
}
