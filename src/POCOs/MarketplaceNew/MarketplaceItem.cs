/*
 * A marketplace item with its price, the reward points it earns, an image, and cart_quantity, the
 * quantity currently in the cart.
 */
namespace SELMELIN.POCOs.MarketplaceNew
{
    public class MarketplaceItem
    {
        public int item_id { get; set; }
        public int item_category_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public decimal reward_points { get; set; }
        public string image { get; set; }
        public int cart_quantity { get; set; }
    }
}
