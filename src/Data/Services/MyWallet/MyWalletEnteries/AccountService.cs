/*
 * Builds one person's wallet summary within a company from three reads: the stored balance, the
 * points total from the shared GiftsServices.PointsSql expression, and a ledger merging paid
 * marketplace orders with gift orders. Orders appear as negative money and positive points, and
 * gifts as zero money and negative points.
 */
using SELMELIN.Data.Services.Marketplacenew.GiftsServ;
using SELMELIN.POCOs.MyWallet.MyWalletEnteries;

namespace SELMELIN.Data.Services.MyWallet.MyWalletEnteries
{
    public class AccountService : ServiceBase
    {
        public AccountService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The person's wallet balance (0 when none), points, and paid orders and gift orders, newest first.</summary>
        public WalletAccountDetail GetWalletAccountDetails(int person_id, int company_id)
        {
            // One anonymous parameter object is handed to all three queries.
            var parameters = new { person_id, company_id };
            return new WalletAccountDetail
            {
                person_id = person_id,
                company_id = company_id,
                balance = Scalar<decimal>("select coalesce((select balance from wallet_balance where company_id = @company_id and person_id = @person_id), 0)", parameters),
                points = Scalar<decimal>("select " + GiftsServices.PointsSql, parameters),
                entries = Query<WalletEntry>("select 'order' as type, o.order_id, 'Order ' || o.code as description, -sum(l.price * l.quantity) as amount, " +
                    "sum(l.reward_points * l.quantity) as points, o.created_date as entry_date from marketplace_order o join marketplace_order_item l on l.order_id = o.order_id " +
                    "where o.paid and o.company_id = @company_id and o.person_id = @person_id group by o.order_id " +
                    "union all select 'gift', g.order_id, gi.name, 0, -g.points, g.created_date from gift_order g join gift gi on gi.gift_id = g.gift_id " +
                    "where g.company_id = @company_id and g.person_id = @person_id order by entry_date desc, order_id desc", parameters)
            };
        }
    }
}
