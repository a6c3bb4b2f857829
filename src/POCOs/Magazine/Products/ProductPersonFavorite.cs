namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>POST products/favorite: status 1 adds the favourite, any other removes it.</summary>
    public class ProductPersonFavoriteDTO
    {
        public int product_id { get; set; }
        public int status { get; set; }
    }

    public class ProductPersonFavoriteDetail
    {
        public int mag_product_id { get; set; }
        public int person_id { get; set; }
    }
}
