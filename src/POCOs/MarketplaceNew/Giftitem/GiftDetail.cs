/*
 * A gift that can be redeemed for points, with its point cost and an image.
 */
namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class GiftDetail
    {
        public int gift_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public decimal points { get; set; }
        public string image { get; set; }
    }
}
