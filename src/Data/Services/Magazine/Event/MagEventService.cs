using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Magazine.Events;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventService : ServiceBase
    {
        public MagEventService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The events of a category of the company, dates in UTC.</summary>
        public List<MagEventDTO> GetEventsByCategory(int company_id, int category_id, int person_id)
        {
            return GetEvents(company_id, person_id, "UTC", category_id: category_id);
        }

        /// <summary>One event of the company in the person's time zone, null when there is none.</summary>
        public MagEventDTO GetEventById(int event_id, int company_id, int person_id, string timezone_code)
        {
            return GetEvents(company_id, person_id, timezone_code, event_id: event_id).FirstOrDefault();
        }

        /// <summary>The company's events, each with whether the person takes part; an id left out or a status of 0 matches all.</summary>
        internal List<MagEventDTO> GetEvents(int company_id, int person_id, string timezone_code, int? category_id = null, int? event_id = null, int status = 0)
        {
            return Query<MagEventDTO>(
                "select e.event_id, e.category_id, e.title, e.description, e.location, e.start_date at time zone @timezone_code as start_date, " +
                "e.end_date at time zone @timezone_code as end_date, e.status, coalesce(p.participate, false) as participate " +
                "from mag_event e left join mag_event_participant p on p.event_id = e.event_id and p.person_id = @person_id " +
                "where e.company_id = @company_id and (@category_id::int is null or e.category_id = @category_id) " +
                "and (@event_id::int is null or e.event_id = @event_id) and (@status = 0 or e.status = @status) order by e.start_date, e.event_id",
                new { company_id, person_id, timezone_code, category_id, event_id, status });
        }
    }
}
