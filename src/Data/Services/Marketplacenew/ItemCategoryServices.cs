/*
 * Reads marketplace item categories one level at a time, and one category's image on its own. The
 * listing can leave images out, and the separate image read then supplies them.
 */
using System.Linq;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemCategoryServices : ServiceBase
    {
        public ItemCategoryServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The category (0 = the top) with its sub-categories in categories; images only when loadImage.</summary>
        public ItemCategory GetCategoriesByParentId(int company_id, int category_id, bool loadImage)
        {
            // The wrapper carries only the requested id and its children; the requested category's
            // own row is not read. With category_id 0 the children are the top level.
            return new ItemCategory
            {
                item_category_id = category_id,
                categories = Query<ItemCategory>("select item_category_id, parent_id, name, description, case when @loadImage then image end as image " +
                    "from item_category where company_id = @company_id and parent_id = @category_id order by name, item_category_id",
                    new { company_id, category_id, loadImage })
            };
        }

        public ItemCategory GetItemCategoryImageByProductCategoryId(int category_id, int company_id)
        {
            // Null when the company has no category with that id.
            return Query<ItemCategory>("select item_category_id, image from item_category where item_category_id = @category_id and company_id = @company_id", new { category_id, company_id }).FirstOrDefault();
        }
    }
}
