namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>POST products/search: products and categories whose name (or description) holds search_text.</summary>
    public class ProductSearch
    {
        public string search_text { get; set; }

        /// <summary>The ILIKE pattern of search_text.</summary>
        public string Pattern()
        {
            return "%" + (search_text ?? "") + "%";
        }
    }
}
