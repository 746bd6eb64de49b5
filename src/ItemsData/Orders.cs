/*
 * Holds an order header whose defaults are filled in at construction: IDs of 1, a status and guest
 * count of 1, empty text fields and the current device's name.
 */
using System;

namespace DravoVo.ItemsData
{
    public class Orders
    {
        public int ID { get; set; }
        public int DocNumber { get; set; }
        public int SecondNumber { get; set; }
        public int ObjectID { get; set; } = 1;
        public int TableID { get; set; } = 1;
        public int PartnerID { get; set; } = 1;
        public int UserID { get; set; } = 1;
        /// <summary>
        /// DateTime.Now is read when each new instance is built, so the creation, from and to times
        /// start at that moment.
        /// </summary>
        public DateTime CreatedDateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Starts at a fixed early constant until the order is given a closing time.
        /// </summary>
        public DateTime ClosedDateTime { get; set; } = new DateTime(1900, 1, 1, 0, 0, 0);
        public string Address { get; set; } = string.Empty;
        public string Note { get; set; } = string.Empty;
        public string MachineName { get; set; } = Microsoft.Maui.Devices.DeviceInfo.Name;
        public byte Status { get; set; } = 1;
        public DateTime FromDateTime { get; set; } = DateTime.Now;
        public DateTime ToDateTime { get; set; } = DateTime.Now;
        public byte Guests { get; set; } = 1;
        public bool IsPaid { get; set; } 

    }
}
