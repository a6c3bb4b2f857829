/*
 * Reads a company's marketplace items from the item table: a category listing, one item with the
 * person's cart quantity, and one item's image on its own. When loadImage is false the listing
 * returns image as null, and GetItemImageByItemId fetches a picture separately.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Services.MarketPlaceItem
{
    public class MarketPlaceItemServices : ServiceBase
    {
        public MarketPlaceItemServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<MarketplaceItem> GetItemByCategory(int company_id, int category_id, bool loadImage)
        {
            // case when @loadImage then image end yields null in every row when loadImage is
            // false, without changing the column list.
            return Query<MarketplaceItem>("select item_id, item_category_id, name, description, price, reward_points, case when @loadImage then image end as image " +
                "from item where company_id = @company_id and item_category_id = @category_id order by name, item_id",
                new { company_id, category_id, loadImage });
        }

        /// <summary>The item with the quantity this person has of it in the cart.</summary>
        public MarketplaceItem GetProductById(int product_id, int person_id, int company_id)
        {
            // The subquery sums every cart row of this person for the item, and coalesce turns no
            // rows (a null sum) into 0. FirstOrDefault gives null when the company has no such
            // item.
            return Query<MarketplaceItem>("select i.*, coalesce((select sum(c.quantity) from item_cart c where c.item_id = i.item_id " +
                "and c.person_id = @person_id and c.company_id = @company_id), 0) as cart_quantity " +
                "from item i where i.item_id = @product_id and i.company_id = @company_id",
                new { product_id, person_id, company_id }).FirstOrDefault();
        }

        public MarketplaceItem GetItemImageByItemId(int item_id, int company_id)
        {
            // Only item_id and image are selected; the other fields keep their defaults.
            return Query<MarketplaceItem>("select item_id, image from item where item_id = @item_id and company_id = @company_id",
                new { item_id, company_id }).FirstOrDefault();
        }
    }
}
