/*
 * One page of an item's reviews, along with syncDate, the review total, the average rating and a
 * count.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    public class ItemReviewdataByPagiDTO
    {
        public List<ItemReviews_Detail> data { get; set; }
        public DateTime syncDate { get; set; }
        public int ReviewCount { get; set; }
        public decimal RatingAVG { get; set; }
        public int count { get; set; }
    }
}
