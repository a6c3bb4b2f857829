/*
 * Lists a company's search categories one level at a time by parent_id, with 0 standing for the
 * top level, sorted by name and then id.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Services.Magazine
{
    public class SearchCategoryService : ServiceBase
    {
        public SearchCategoryService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<SearchCategory> GetTopLevelCategories(int company_id)
        {
            // The top level is the parent 0 query; the callee takes the category first and the
            // company second.
            return GetSubCategoryDetails(0, company_id);
        }

        /// <summary>The company's search categories under one parent (0: the top level).</summary>
        public List<SearchCategory> GetSubCategoryDetails(int category_id, int company_id)
        {
            return Query<SearchCategory>("select * from search_category where company_id = @company_id and parent_id = @category_id order by name, id",
                new { category_id, company_id });
        }
    }
}
