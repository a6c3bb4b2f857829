/*
 * A search entry with a link, filed under the category given by search_category_id.
 */
namespace SELMELIN.POCOs.Magazine
{
    public class SearchItem
    {
        public int id { get; set; }
        public int search_category_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string url { get; set; }
    }
}
