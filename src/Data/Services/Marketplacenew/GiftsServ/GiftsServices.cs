/*
 * Shows a company's gift catalogue together with the asking person's point balance. The balance is
 * the PointsSql expression, which PointRedemptionServices also embeds, so the display and the
 * redemption check count points the same way.
 */
using SELMELIN.POCOs.MarketplaceNew.Giftitem;

namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
{
    public class GiftsServices : ServiceBase
    {
        /// <summary>The person's points: the reward points of their paid orders less the points of their gift orders.</summary>
        public const string PointsSql = "(select coalesce(sum(l.reward_points * l.quantity), 0) from marketplace_order o join marketplace_order_item l on l.order_id = o.order_id " +
            "where o.paid and o.company_id = @company_id and o.person_id = @person_id) - " +
            "(select coalesce(sum(points), 0) from gift_order where company_id = @company_id and person_id = @person_id)";

        public GiftsServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The company's gifts and this person's points.</summary>
        public object GetIGiftListdata(int company_id, int person_id)
        {
            // One parameter object feeds both queries: each uses @company_id, and the balance also
            // uses @person_id.
            var parameters = new { company_id, person_id };
            // Example: paid order lines of 2 × 10 points and 1 × 5 points, less a 15 point gift
            // order, give points 10.
            return new
            {
                points = Scalar<decimal>("select " + PointsSql, parameters),
                gifts = Query<GiftDetail>("select gift_id, name, description, points, image from gift where company_id = @company_id order by points, gift_id", parameters)
            };
        }
    }
}
