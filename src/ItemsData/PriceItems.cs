/*
 * Maps a GoodsPrices row that gives one price for a good, attribute and price group, keyed by a
 * caller-supplied long ID.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("GoodsPrices")]
    public class PriceItems
    {
        [PrimaryKey, Column("ID")]
        public long ID { get; set; }
        public long GoodID { get; set; }
        public int PriceGroupID { get; set; }
        public decimal Price { get; set; }
        public long AttributeID { get; set; }
    }
}
