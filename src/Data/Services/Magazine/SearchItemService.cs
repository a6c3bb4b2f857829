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

        public List<SearchItem> GetSearchItems(int category_id)
        {
            return Query<SearchItem>("select * from search_item where search_category_id = @category_id order by name, id", new { category_id });
        }
    }
}
