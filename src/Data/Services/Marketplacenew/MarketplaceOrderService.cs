namespace SELMELIN.Data.Services.Marketplacenew
{
    public class MarketplaceOrderService : ServiceBase
    {
        public MarketplaceOrderService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Empties the person's marketplace cart.</summary>
        public bool DeleteMarketplaceItem(int person_id)
        {
            Execute("delete from item_cart where person_id = @person_id", new { person_id });
            return true;
        }
    }
}
