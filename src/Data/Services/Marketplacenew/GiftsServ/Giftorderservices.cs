namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
{
    /// <summary>The controller makes one but calls nothing on it: gift orders are read through MarketplaceOrderService.</summary>
    public class Giftorderservices : ServiceBase
    {
        public Giftorderservices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }
    }
}
