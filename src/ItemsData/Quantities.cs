/*
 * Maps a Store row holding the quantity of a good and attribute at an object, with no declared
 * key.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("Store")]
    public class Quantities
    {
        public int ObjectID { get; set; }
        public decimal Quantity { get; set; }
        public long GoodID { get; set; }
        public int AttributeID { get; set; }
    }
}
