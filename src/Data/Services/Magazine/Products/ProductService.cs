using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductService : ServiceBase
    {
        public ProductService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<Product> GetProductsByCategory(int company_id, int category_id)
        {
            return Query<Product>("select * from mag_product where company_id = @company_id and mag_product_category_id = @category_id order by name, id",
                new { company_id, category_id });
        }

        /// <summary>The product with whether this person has it as a favourite; null when the company has no such product.</summary>
        public ProductDetail GetProductById(int product_id, int person_id, int company_id)
        {
            return Query<ProductDetail>("select p.*, exists (select 1 from mag_product_person_favorite f where f.mag_product_id = p.id " +
                "and f.person_id = @person_id) as is_favorite from mag_product p where p.id = @product_id and p.company_id = @company_id",
                new { product_id, person_id, company_id }).FirstOrDefault();
        }

        /// <summary>Adds change (1 or -1) to the product's favourite count.</summary>
        public void UpdateProductFavoriteCount(int product_id, int company_id, int change)
        {
            Execute("update mag_product set favorite_count = favorite_count + @change where id = @product_id and company_id = @company_id",
                new { product_id, company_id, change });
        }

        /// <summary>This person's favourite products, the latest first.</summary>
        public List<Product> GetFavoriteProducts(int company_id, int person_id)
        {
            return Query<Product>("select p.* from mag_product p join mag_product_person_favorite f on f.mag_product_id = p.id " +
                "where p.company_id = @company_id and f.person_id = @person_id order by f.created_date desc, p.id", new { company_id, person_id });
        }

        /// <summary>The company's products whose name or description holds the search text.</summary>
        public List<Product> SearchProducts(int company_id, ProductSearch model)
        {
            return Query<Product>("select * from mag_product where company_id = @company_id and (name ilike @pattern or description ilike @pattern) " +
                "order by name, id", new { company_id, pattern = model.Pattern() });
        }

        /// <summary>The products related to any of these ("also viewed"), other than these.</summary>
        public List<Product> GetRelatedProducts(int company_id, List<int> product_ids)
        {
            return Query<Product>("select * from mag_product where company_id = @company_id and id <> all (@ids) and id in " +
                "(select related_product_id from mag_product_related where mag_product_id = any (@ids)) order by name, id",
                new { company_id, ids = product_ids.ToArray() });
        }
    }
}
