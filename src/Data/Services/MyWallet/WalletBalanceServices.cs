using System.Collections.Generic;
using SELMELIN.Data.Services.Marketplacenew;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Services.MyWallet
{
    public class WalletBalanceServices : ServiceBase
    {
        public WalletBalanceServices(string connString, string provider) : base(connString, provider)
        {
        }

        /// <summary>Charges the person's wallet balance the price of itemList and marks the unpaid order paid;
        /// false (nothing charged) when there is no such order or the balance does not cover it.</summary>
        public bool UpsertcalculateBalanceByApi(List<itemcartDTO> itemList, int order_id, int person_id, int company_id)
        {
            if (itemList == null)
                return false;
            return Execute("with t as (select coalesce(sum(i.price * l.quantity), 0) as total from " + MarketplaceOrderService.ItemLines + "), " +
                "w as (update wallet_balance set balance = balance - t.total from t where company_id = @company_id and person_id = @person_id and balance >= t.total " +
                "and exists (select 1 from marketplace_order where order_id = @order_id and person_id = @person_id and not paid) returning 1) " +
                "update marketplace_order set paid = true where order_id = @order_id and exists (select 1 from w)",
                new { order_id, person_id, company_id, item_ids = MarketplaceOrderService.ItemIds(itemList), quantities = MarketplaceOrderService.Quantities(itemList) }) > 0;
        }
    }
}
