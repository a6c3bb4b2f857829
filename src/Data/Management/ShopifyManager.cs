/*
 * Saves products fetched from a Shopify shop and logs Shopify API calls, both through
 * ServiceBase's Execute on the request's context.
 */
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Management
{
    public class ShopifyManager : ServiceBase
    {
        public ShopifyManager(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>Stores the shop's products (price of the first variant), replacing those stored before under the same ids; how many.</summary>
        public int AddShopifyProducts(Products products)
        {
            // Each product is its own statement and an upsert on shopify_product_id, so a reimport
            // updates the row and its updated_date instead of duplicating it. Price is null for a
            // product without variants.
            foreach (var p in products.products)
                Execute("insert into shopify_product (shopify_product_id, title, body_html, vendor, product_type, price) " +
                    "values (@id, @title, @body_html, @vendor, @product_type, @price) on conflict (shopify_product_id) do update set " +
                    "title = excluded.title, body_html = excluded.body_html, vendor = excluded.vendor, product_type = excluded.product_type, " +
                    "price = excluded.price, updated_date = now()",
                    new { p.id, p.title, p.body_html, p.vendor, p.product_type, price = p.variants?.FirstOrDefault()?.price });
            // Counts the products passed in, not rows changed.
            return products.products.Count;
        }

        public void ShopifyApiLog(string api_url, string api_name, string response, string source, string username, string status_code)
        {
            Execute("insert into shopify_api_log (api_url, api_name, response, source, username, status_code) " +
                "values (@api_url, @api_name, @response, @source, @username, @status_code)",
                new { api_url, api_name, response, source, username, status_code });
        }
    }
}
