/*
 * Reads and replaces the list of favourite POI ids a person has in one company. A replace deletes
 * every existing row and then inserts the given ids one at a time.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.Services.PoiMembers
{
    /// <summary>The ids of a person's favourite POIs (pharmacies) in a company.</summary>
    public class UserFavouritePOIService : ServiceBase
    {
        public UserFavouritePOIService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<int> GetUserFavouritePOI(int person_id, int company_id)
        {
            // Ids come back in ascending order.
            return Query<int>("select poi_id from user_favourite_poi where person_id = @person_id and company_id = @company_id order by poi_id",
                new { person_id, company_id });
        }

        /// <summary>Replaces the person's favourites with these; null leaves them as they are.</summary>
        public bool UpsertUserFavouritePOI(List<int> poi_ids, int person_id, int company_id)
        {
            // Null changes nothing and returns false. An empty list still runs the delete, which
            // clears all favourites.
            if (poi_ids == null)
                return false;
            Execute("delete from user_favourite_poi where person_id = @person_id and company_id = @company_id", new { person_id, company_id });
            // If a unique constraint is hit by a repeated id such as [3, 3, 5], the repeat is
            // skipped rather than failing.
            foreach (var poi_id in poi_ids)
                Execute("insert into user_favourite_poi(person_id, company_id, poi_id) values (@person_id, @company_id, @poi_id) on conflict do nothing",
                    new { person_id, company_id, poi_id });
            // Returns true whatever number of rows the inserts added.
            return true;
        }
    }
}
