/*
 * Product is a company's magazine product together with how many people have made it a favourite.
 * ProductDetail adds whether the viewing person is one of them.
 */
namespace SELMELIN.POCOs.Magazine.Products
{
    public class Product
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public int? mag_product_category_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image_url { get; set; }
        /// <summary>
        /// The price is nullable, so a product can have no price.
        /// </summary>
        public decimal? price { get; set; }
        public int favorite_count { get; set; }
    }

    /// <summary>A product as one person sees it.</summary>
    public class ProductDetail : Product
    {
        public bool is_favorite { get; set; }
    }
}
