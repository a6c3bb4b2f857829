/*
 * Redeems points for a gift by writing a gift_order row, but only when the gift is the company's,
 * the quantity is positive and the cost fits the person's balance from GiftsServices.PointsSql.
 */
using SELMELIN.POCOs.MarketplaceNew.Giftitem;

namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
{
    public class PointRedemptionServices : ServiceBase
    {
        public PointRedemptionServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Orders quantity of the gift for its points; status false (no order) when the person's points do not cover it.</summary>
        public object UpsertPoint(PointRedemptionDetail datas, int person_id, int company_id)
        {
            // The checks and the insert form one statement: if any check fails, the select yields
            // no row and no order is written. Example: a 30 point gift with quantity 2 against a
            // balance of 50 costs 60, so there is no order and status is false.
            var order_id = Scalar<int>("insert into gift_order (company_id, person_id, gift_id, quantity, points) " +
                "select @company_id, @person_id, gift_id, @quantity, points * @quantity from gift where gift_id = @gift_id and company_id = @company_id " +
                "and @quantity > 0 and points * @quantity <= " + GiftsServices.PointsSql + " returning order_id",
                new { company_id, person_id, datas.gift_id, datas.quantity });
            return new { status = order_id > 0, order_id };
        }
    }
}
