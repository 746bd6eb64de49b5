/*
 * Holds a table, an order and that order's detail rows for one page, and builds a heading from the
 * table's display name, a localized label and the order's second number.
 */
using System.Collections.Generic;

namespace DravoVo
{
    public class PageViewModel
    {
        public DravoVo.ItemsData.Orders Order { get; set; }

        public List<ZalmeTro.Models.OrdersDetails> OrdersDetails { get; set; }

        public DravoVo.ItemsData.TablesItems Table { get; set; }

        /// <summary>
        /// Computed on every read, so Table and Order must be non-null by then or a
        /// NullReferenceException is thrown.
        /// </summary>
        public string OrderInfo { get { return $"{Table.DisplayName} {Properties.Lang.Заказ} {Order.SecondNumber}"; } }

        public PageViewModel(DravoVo.ItemsData.TablesItems table, DravoVo.ItemsData.Orders order, List<ZalmeTro.Models.OrdersDetails> ordersDetails)
        {
            this.Table = table;
            this.Order = order;
            this.OrdersDetails = ordersDetails;
        }
    }
}
