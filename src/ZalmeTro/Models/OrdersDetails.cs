/*
 * One order line linking a good to an order, holding database columns plus display-only members.
 * The constructors chain: the base one copies the good's ID and out price and sets quantity 1 and
 * status 1; the modifier overload replaces the quantity and stores the parent good's ID in
 * ReferenceID; the list overload attaches modifier lines. GoodName and SumPrice fold those
 * modifiers into the text and the total.
 */
using DravoVo.ItemsData;

namespace ZalmeTro.Models
{
    public class OrdersDetails
    {
        public OrdersDetails()
        {
        }

        /// <summary>A new line of one good at its price, open (status 1), in the order.</summary>
        public OrdersDetails(GoodsItems good, Orders order)
        {
            // Both good and order must be non-null, or reading their IDs throws.
            Good = good;
            GoodID = good.ID;
            Price = good.PriceOut;
            Quantity = 1;
            Status = 1;
            OrderID = order.ID;
        }

        /// <summary>A modifier line: the chosen quantity of the modifier, linked to its good by ReferenceID.</summary>
        public OrdersDetails(GoodsItems item, Orders order, int parentGoodID) : this(item, order)
        {
            Quantity = item.LabelQuantity;
            ReferenceID = parentGoodID;
        }

        /// <summary>A new line of the good carrying its modifier lines.</summary>
        public OrdersDetails(GoodsItems good, Orders order, List<OrdersDetails> modificators) : this(good, order)
        {
            // The list is kept by reference, so later changes to it show in GoodName and SumPrice.
            Modificators = modificators;
        }

        public int ID { get; set; }
        public int OrderID { get; set; }
        public int ReferenceID { get; set; }
        public int GoodID { get; set; }
        public int AttributeID { get; set; }
        public string Mark { get; set; }
        public decimal Quantity { get; set; }

        public decimal? Price { get; set; }
        public decimal Discount { get; set; }
        public string Note { get; set; }
        public int Status { get; set; }

        #region не для БД

        public GoodsItems Good { get; set; }
        public string GoodName { get 
            {
                if (Good != null)
                {
                    if (Modificators != null)
                    {
                        // Each modifier gets its own line, written as its name, then "*", then its
                        // quantity.
                        return Good.DisplayName + "\n" + string.Join("\n", Modificators.Select(x =>
                        $"📌{x.GoodName} * {x.Quantity}"));
                    }
                    else
                        return Good.DisplayName;
                }
                else
                    return "Товар не найден в существующем меню";
            } 
        }

        public decimal? SumPrice {
            get
            {
                int hundredPercent = 100;
                // сумма - скидка
                decimal? sumPrice = (Price * Quantity) - ((Price * Quantity) * Discount / hundredPercent);

                // The discount reduces only the line's own price, not the modifiers. For example,
                // price 200, quantity 2 and discount 10 give 400 − 40 = 360, and modifiers 2×30
                // and 1×50 add 110, for 470. A null own Price makes the total null, while Sum
                // skips modifiers whose Price is null.
                sumPrice = sumPrice + (Modificators != null ? Modificators.Sum(x => x.Quantity * x.Price) : 0);
                return sumPrice;
            }
        }

        /// <summary>
        /// Null means no modifiers. An empty list still adds a line break to GoodName and zero to
        /// SumPrice.
        /// </summary>
        public List<OrdersDetails> Modificators { get; set; }

        #endregion
    }
}
