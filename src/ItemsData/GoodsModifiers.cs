/*
 * Holds a modifier ID, a good ID and a decimal quantity, with no logic.
 */
namespace DravoVo.ItemsData
{
    public class GoodsModifiers
    {
        public int ModifierID { get; set; }
        public int GoodID { get; set; }
        /// <summary>
        /// Decimal keeps fractional quantities exact.
        /// </summary>
        public decimal Quantity { get; set; }
    }
}
