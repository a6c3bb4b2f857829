/*
 * A company's search category, linked to another category through parent_id.
 */
namespace SELMELIN.POCOs.Magazine
{
    public class SearchCategory
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image_url { get; set; }
    }
}
