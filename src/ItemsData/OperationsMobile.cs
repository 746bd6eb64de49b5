/*
 * Copies the stock and price fields of an Operations row into a flatter shape, leaving out its
 * code, names and real quantity.
 */
namespace DravoVo.ItemsData
{
    public class OperationsMobile
    {
        public OperationsMobile(Operations op)
        {
            this.ObjectID = op.ObjectID;
            this.OperType = op.OperType;
            // Adding a zero with five decimals raises the decimal scale to at least five, so 3
            // becomes 3.00000 with the same value.
            this.Quantity = op.CurrentQuantity + 0.00000M;
            this.PriceOut = op.PriceOut + 0.00000M;
            this.Pricein = op.PriceIn + 0.00000M;
            this.GoodID = op.GoodID;
            this.DocNumber = op.DocNumber;
            this.AttributeID = op.AttributeID;
            this.PartnerID = op.PartnerID;
        }
        public int ObjectID { get; set; }
        public int OperType { get; set; }
        public decimal Quantity { get; set; }
        public decimal PriceOut { get; set; }
        public decimal Pricein { get; set; }
        public long GoodID { get; set; }
        public int AttributeID { get; set; }
        public int PartnerID { get; set; }
        public int DocNumber { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays 0 until assigned.
        /// </summary>
        public int UserID { get; set; }
    }
}
