/*
 * Looks up a company's points of interest from the poi table, either ordered by name or, when
 * coordinates are given, within a fixed radius ordered by distance. The public lookups come down
 * to three queries: a plain company listing, a text search on postcode, location, address or name,
 * and the private Around distance search that both coordinate-taking methods share. Text filters
 * treat an empty string as no filter, so null inputs become empty strings before they reach the
 * SQL.
 */
using System.Collections.Generic;
using System.Globalization;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Services.MobileApp
{
    /// <summary>The company's points of interest (pharmacies).</summary>
    public class MobileAppPOIService : ServiceBase
    {
        /// <summary>
        /// Search radius in kilometres for Around; a POI counts as near when its computed
        /// distance_km is at most this value.
        /// </summary>
        private const double AroundKm = 25;
        /// <summary>
        /// Ends with a trailing space so callers can append a where clause directly.
        /// </summary>
        private const string Columns = "select poi_id, company_id, name, address, postcode, location, latitude, longitude, phone from poi ";

        public MobileAppPOIService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<MobileAppPOI> GetPOIListByCompanyId(int company_id)
        {
            return Query<MobileAppPOI>(Columns + "where company_id = @company_id order by name", new { company_id });
        }

        public List<MobileAppPOI> GetAllPOIListByLocation(int company_id)
        {
            return GetPOIListByCompanyId(company_id);
        }

        /// <summary>POIs around latitude/longitude when both are given, else by postcode and location.</summary>
        public List<MobileAppPOI> GetPOIListByLocation(int company_id, string postcode, string location, string latitude, string longitude)
        {
            // Both coordinates must be non-empty to search by distance; with only one of them
            // given, the postcode and location filters are used instead.
            if (!string.IsNullOrEmpty(latitude) && !string.IsNullOrEmpty(longitude))
                return Around(company_id, latitude, longitude);
            // Postcode matches as a case-insensitive prefix ("10" finds "10115"), location as a
            // substring of either the location or the address column; an empty parameter makes its
            // condition true.
            return Query<MobileAppPOI>(Columns + "where company_id = @company_id and (@postcode = '' or postcode ilike @postcode || '%') " +
                "and (@location = '' or location ilike '%' || @location || '%' or address ilike '%' || @location || '%') order by name",
                new { company_id, postcode = postcode ?? "", location = location ?? "" });
        }

        public List<MobileAppPOI> GetAllPOIListBylatandlagWithoutLogin(int company_id, string longitude, string latitude)
        {
            return Around(company_id, latitude, longitude);
        }

        public List<MobileAppPOI> GetPOIListByLocationbypoiname(string name, string postcode, int company_id)
        {
            return Query<MobileAppPOI>(Columns + "where company_id = @company_id and (@name = '' or name ilike '%' || @name || '%') " +
                "and (@postcode = '' or postcode ilike @postcode || '%') order by name",
                new { company_id, name = name ?? "", postcode = postcode ?? "" });
        }

        private List<MobileAppPOI> Around(int company_id, string latitude, string longitude)
        {
            // The spherical law of cosines gives the central angle to each POI, and 6371 scales it
            // to kilometres; least(1, …) keeps rounding from pushing the cosine above 1, where
            // acos would fail. Rows without coordinates are left out, and the radius filter sits
            // in an outer query so it can use the distance_km alias. Coordinates are parsed with
            // the invariant culture, so "52.5" reads as 52.5 under any server locale; a
            // non-numeric string throws a FormatException.
            return Query<MobileAppPOI>("select * from (select poi.*, 6371 * acos(least(1, cos(radians(@lat)) * cos(radians(latitude)) * " +
                "cos(radians(longitude) - radians(@lng)) + sin(radians(@lat)) * sin(radians(latitude)))) as distance_km " +
                "from poi where company_id = @company_id and latitude is not null and longitude is not null) p " +
                "where distance_km <= @km order by distance_km",
                new { company_id, lat = double.Parse(latitude, CultureInfo.InvariantCulture), lng = double.Parse(longitude, CultureInfo.InvariantCulture), km = AroundKm });
        }
    }
}
