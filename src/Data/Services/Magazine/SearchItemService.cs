/*
 * Lists the search items of one search category, ordered by name and then id.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Services.Magazine
{
    public class SearchItemService : ServiceBase
    {
        public SearchItemService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<SearchItem> GetSearchItems(int category_id, int company_id)
        {
            // The subquery admits the category only if it belongs to the company, so a category id
            // of another company yields an empty list.
            return Query<SearchItem>("select * from search_item where search_category_id = @category_id " +
                "and search_category_id in (select id from search_category where company_id = @company_id) order by name, id", new { category_id, company_id });
        }
    }
}
