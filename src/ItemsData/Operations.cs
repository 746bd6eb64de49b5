/*
 * Maps one line of the Operations table, with a label for display and totals derived from unit
 * prices and the current quantity.
 */
using SQLite;

namespace DravoVo.ItemsData
{
    [Table("Operations")]
    public class Operations
    {
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int ID { get; set; }
        public int DocNumber { get; set; }
        public int OperType { get; set; }
        public long GoodID { get; set; }
        public int AttributeID { get; set; }
        public int PartnerID { get; set; }
        public int ObjectID { get; set; }
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public bool isNewGood { get; set; }
        /// <summary>
        /// Built on each read from Code, DisplayName and RealQuantity; the setter discards any
        /// value.
        /// </summary>
        public string Name { get => $"{Code}. {DisplayName}\nКол-во по факту: {RealQuantity}"; set { } }
        public decimal RealQuantity { get; set; }
        public decimal CurrentQuantity { get; set; }
        public decimal PriceIn { get; set; }
        public decimal PriceOut { get; set; }
        /// <summary>
        /// Totals use CurrentQuantity, not RealQuantity. For example, PriceOut 2.50 with
        /// CurrentQuantity 4 gives 10.00.
        /// </summary>
        public decimal PriceOutSum => PriceOut * CurrentQuantity;
        public decimal PriceInSum => PriceIn * CurrentQuantity;
    }
}
