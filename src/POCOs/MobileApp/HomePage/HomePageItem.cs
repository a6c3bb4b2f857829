/*
 * A tile on the mobile app's home page: text, a link, its position by sort_order, and the image as
 * raw bytes.
 */
namespace SELMELIN.POCOs.MobileApp.HomePage
{
    public class HomePageItem
    {
        public int item_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string link_url { get; set; }
        public int sort_order { get; set; }
        public byte[] image { get; set; }
    }
}
