/*
 * Lists a company's top-level event categories, each filled with that company's events of the
 * given status.
 */
using System.Linq;
using SELMELIN.POCOs.Magazine.Events;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class EventCategoryService : ServiceBase
    {
        public EventCategoryService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The company's top-level categories, each with its events of that status in the person's time zone.</summary>
        public EventCategoryListDTO GetTopLevelCategories(int company_id, int status, int person_id, string timezone_code)
        {
            var categories = Query<EventCategoryDTO>(
                "select category_id, name, sort_order from event_category where company_id = @company_id and parent_id is null order by sort_order, category_id",
                new { company_id });
            // Events are fetched once with the same four connection settings and then split per
            // category in memory. Events whose category_id is not a top-level category land in no
            // list.
            var events = new MagEventService(connString, provider, filesConnString, filesProvider).GetEvents(company_id, person_id, timezone_code, status: status);
            foreach (var category in categories)
                category.events = events.Where(e => e.category_id == category.category_id).ToList();
            return new EventCategoryListDTO { categories = categories };
        }
    }
}
