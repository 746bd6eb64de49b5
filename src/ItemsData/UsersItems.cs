/*
 * Maps a Users row: a caller-supplied ID, a role ID, a display name and a password string.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("Users")]
    public class UsersItems
    {
        [PrimaryKey, Column("ID")]
        public int ID { get; set; }
        public int RoleID { get; set; }
        public string DisplayName { get; set; }
        public string Password { get; set; }
    }
}
