/*
 * Keeps the favourites a person has marked among a company's products in
 * mag_product_person_favorite, with a check, an insert that ignores repeats, and a delete. Each
 * call is scoped by person, product and company, and the insert and delete report whether a row
 * actually changed.
 */
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Services.Magazine.Products
{
    public class ProductPersonFavoriteService : ServiceBase
    {
        public ProductPersonFavoriteService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public bool FavoriteExists(int person_id, int product_id, int company_id)
        {
            return Scalar<bool>("select exists (select 1 from mag_product_person_favorite where person_id = @person_id " +
                "and mag_product_id = @product_id and company_id = @company_id)", new { person_id, product_id, company_id });
        }

        /// <summary>Saves the favourite; false when it exists already or the company has no such product.</summary>
        public bool UpsertProductPersonFavorite(ProductPersonFavoriteDetail favorite, int person_id, int company_id)
        {
            // The product row supplies its own company_id, so a product id of another company
            // selects nothing; on conflict do nothing turns a repeat into no row written, so both
            // cases give false rather than an error.
            return Execute("insert into mag_product_person_favorite (mag_product_id, person_id, company_id) select id, @person_id, company_id " +
                "from mag_product where id = @product_id and company_id = @company_id on conflict do nothing",
                new { product_id = favorite.mag_product_id, person_id, company_id }) > 0;
        }

        public bool DeleteProductPersonFavorite(int person_id, int product_id, int company_id)
        {
            // False when there was no such favourite to remove.
            return Execute("delete from mag_product_person_favorite where person_id = @person_id and mag_product_id = @product_id " +
                "and company_id = @company_id", new { person_id, product_id, company_id }) > 0;
        }
    }
}
