/*
 * One person's review of a marketplace item: the reviewer's id and name, a comment, an integer
 * rating and when it was written.
 */
using System;

namespace SELMELIN.POCOs.MarketplaceNew
{
    public class ItemReviews_Detail
    {
        public int item_review_id { get; set; }
        public int item_id { get; set; }
        public int person_id { get; set; }
        public string person_name { get; set; }
        public string comment { get; set; }
        public int rating { get; set; }
        public DateTime created_date { get; set; }
    }
}
