namespace SELMELIN.Data.Services.Magazine.Products
{
    /// <summary>The marketplace controller makes one but calls nothing on it; the product catalogue gives it its members.</summary>
    public class ProductPersonFavoriteService : ServiceBase
    {
        public ProductPersonFavoriteService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }
    }
}
