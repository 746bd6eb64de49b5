/*
 * Maps a PriceGroups row: a caller-supplied ID and a name.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("PriceGroups")]
    public class PriceGroups
    {
        [PrimaryKey, Column("ID")]
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
