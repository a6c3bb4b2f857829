/*
 * One gift line of a redemption order: which gift it is, how many were ordered, the points
 * involved, and when the order was created.
 */
using System;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class GiftOrderDetail
    {
        public int order_id { get; set; }
        public int gift_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int quantity { get; set; }
        public decimal points { get; set; }
        public DateTime created_date { get; set; }
    }
}
