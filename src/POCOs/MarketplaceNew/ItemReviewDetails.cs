using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>One page of an item's reviews with the count and average rating of all of them.</summary>
    public class ItemReviewDetails
    {
        public List<ItemReviews_Detail> Listdata { get; set; }
        public int Count { get; set; }
        public decimal AVG { get; set; }
    }
}
