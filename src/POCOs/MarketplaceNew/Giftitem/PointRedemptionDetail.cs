/*
 * A request by one person to redeem a quantity of one gift.
 */
namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class PointRedemptionDetail
    {
        public int person_id { get; set; }
        public int gift_id { get; set; }
        public int quantity { get; set; }
    }
}
