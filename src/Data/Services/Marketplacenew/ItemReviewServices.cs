/*
 * Reads and writes item reviews. Reading pages through an item's reviews newest first and adds a
 * count and average over all of them. Writing keeps one review per person and item, replacing the
 * earlier text and rating and resetting the date, so an edited review moves to the front.
 */
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemReviewServices : ServiceBase
    {
        public ItemReviewServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>page_size reviews from index on, newest first, with the count and average rating of all the item's reviews.</summary>
        public ItemReviewDetails GetItemReviewDetails(int item_id, int company_id, int index, int page_size)
        {
            // The same parameters serve both queries; the summary query does not use index or
            // page_size.
            var parameters = new { item_id, company_id, index, page_size };
            // An aggregate without group by returns one row, so [0] finds a row even for an item
            // with no reviews: count 0, and the null average is coalesced to 0. Example: ratings
            // 4, 5 and 5 give count 3 and avg 4.67.
            var result = Query<ItemReviewDetails>("select count(*) as count, coalesce(round(avg(rating), 2), 0) as avg from item_review " +
                "where item_id = @item_id and company_id = @company_id", parameters)[0];
            // index is a row offset, not a page number: index 20 with page_size 10 returns rows 21
            // to 30. The review id breaks ties in created_date, so consecutive pages do not repeat
            // rows. concat_ws skips null name parts.
            result.Listdata = Query<ItemReviews_Detail>("select r.item_review_id, r.item_id, r.person_id, r.comment, r.rating, r.created_date, " +
                "concat_ws(' ', p.first_name, p.last_name) as person_name from item_review r join person p on p.person_id = r.person_id " +
                "where r.item_id = @item_id and r.company_id = @company_id order by r.created_date desc, r.item_review_id desc " +
                "limit @page_size offset @index", parameters);
            return result;
        }

        /// <summary>Adds this person's review of the item, or replaces the one they wrote; false when the item is not the company's.</summary>
        public bool UpsertItemCommentAndRating(ItemReviews_Detail review, int person_id, int company_id)
        {
            // The row is built from item, so an item of another company inserts nothing and the
            // result is false; a conflict on (item_id, person_id) updates the existing review
            // instead.
            return Execute("insert into item_review (company_id, item_id, person_id, comment, rating) " +
                "select @company_id, item_id, @person_id, @comment, @rating from item where item_id = @item_id and company_id = @company_id " +
                "on conflict (item_id, person_id) do update set comment = excluded.comment, rating = excluded.rating, created_date = now()",
                new { company_id, review.item_id, person_id, review.comment, review.rating }) > 0;
        }
    }
}
