/*
 * Maps a row of the Objects table: a caller-supplied ID, a display name and a price group.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("Objects")]
    public class ObjectItems
    {
        [PrimaryKey, Column("ID")]
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public int PriceGroupId { get; set; }
    }
}
