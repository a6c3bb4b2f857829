/*
 * One shape covers both directions. A checkout fills only deliver_option_id and itemList. An order
 * read back from history also carries its id, code, payment state, totals and creation time.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>A checkout (deliver_option_id, itemList) and an order of the history.</summary>
    public class MarketPlaceOrderDetail
    {
        public int order_id { get; set; }
        public string code { get; set; }
        public int deliver_option_id { get; set; }
        public bool paid { get; set; }
        public decimal total_amount { get; set; }
        /// <summary>
        /// The reward points the order earns. WalletEntry shows them as points earned by a paid
        /// order.
        /// </summary>
        public decimal reward_points { get; set; }
        public DateTime created_date { get; set; }
        public List<itemcartDTO> itemList { get; set; }
    }
}
