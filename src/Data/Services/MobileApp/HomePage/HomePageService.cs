using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MobileApp.HomePage;

namespace SELMELIN.Data.Services.MobileApp.HomePage
{
    public class HomePageService : ServiceBase
    {
        public HomePageService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The company's home page items in their order; their images only when loadImage.</summary>
        public List<HomePageItem> GetAllHomepagedataList(int company_id, bool loadImage)
        {
            return Query<HomePageItem>(
                "select item_id, title, description, link_url, sort_order, case when @loadImage then image end as image " +
                "from home_page_item where company_id = @company_id order by sort_order, item_id",
                new { company_id, loadImage });
        }

        /// <summary>One item's image (item_id and image), null when the company has no such item.</summary>
        public object GetHomepageItemImageById(int item_id, int company_id)
        {
            return Query<HomePageItem>("select item_id, image from home_page_item where item_id = @item_id and company_id = @company_id", new { item_id, company_id })
                .Select(i => new { i.item_id, i.image }).FirstOrDefault();
        }
    }
}
