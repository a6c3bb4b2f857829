/*
 * Reads a company's product categories from mag_product_category, either one level at a time by
 * parent id or by a name search. GetTopLevelCategories is GetCategoriesByParentId with parent 0,
 * unwrapped to its list. Every query filters on company_id and sorts by name, then id, so
 * categories with the same name keep a fixed order.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductCategoryService : ServiceBase
    {
        public ProductCategoryService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The company's top-level categories (parent 0) of that status.</summary>
        public List<ProductCategory> GetTopLevelCategories(int company_id, int status)
        {
            // Passes parent 0 and returns only the list, dropping the parent_id that the wrapper
            // echoes back.
            return GetCategoriesByParentId(company_id, status, 0).categories;
        }

        /// <summary>The company's categories of that status under one parent (0: the top level).</summary>
        public ProductCategoryList GetCategoriesByParentId(int company_id, int status, int parent_id)
        {
            return new ProductCategoryList
            {
                parent_id = parent_id,
                categories = Query<ProductCategory>("select * from mag_product_category where company_id = @company_id and status = @status " +
                    "and parent_id = @parent_id order by name, id", new { company_id, status, parent_id })
            };
        }

        /// <summary>The company's categories whose name holds the search text.</summary>
        public List<ProductCategory> SearchCategory(int company_id, ProductSearch model)
        {
            // ilike matches without regard to case, and the pattern comes from
            // ProductSearch.Pattern; unlike the by-parent query, no status filter applies here.
            return Query<ProductCategory>("select * from mag_product_category where company_id = @company_id and name ilike @pattern order by name, id",
                new { company_id, pattern = model.Pattern() });
        }
    }
}
