using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>The body of the Shopify products API (GET products.json): only the fields that are stored.</summary>
    public class Products
    {
        public List<ShopifyProduct> products { get; set; }
    }

    public class ShopifyProduct
    {
        public long id { get; set; }
        public string title { get; set; }
        public string body_html { get; set; }
        public string vendor { get; set; }
        public string product_type { get; set; }
        public List<ShopifyVariant> variants { get; set; }
    }

    public class ShopifyVariant
    {
        public decimal price { get; set; }
    }
}
