namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>An item and its quantity: in the cart, in a checkout's itemList, in an order.</summary>
    public class itemcartDTO
    {
        public int item_id { get; set; }
        public int quantity { get; set; }
        public string name { get; set; }
        public decimal price { get; set; }
        public decimal reward_points { get; set; }
    }
}
