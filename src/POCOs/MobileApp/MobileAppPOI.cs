/*
 * Holds the mobile app's lookup shapes. These are points of interest and the search that finds
 * them, the app's languages and their translated key/value strings, and the on/off switch for each
 * notification type, which NotificationPreferenceList bundles together.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MobileApp
{
    public class MobileAppPOI
    {
        public int poi_id { get; set; }
        public int company_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public string location { get; set; }
        /// <summary>
        /// Both coordinates are nullable, so a point of interest may have no position.
        /// </summary>
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// Nullable as well; it holds no distance unless one has been set.
        /// </summary>
        public double? distance_km { get; set; }
    }

    public class MobileAppPOISearchDTO
    {
        public string name { get; set; }
        public string postcode { get; set; }
        public string location { get; set; }
        /// <summary>
        /// Coordinates arrive as strings here, not as the double? used by MobileAppPOI, so they
        /// must be parsed before they can be used as numbers.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
    }

    public class MobileLanguage
    {
        public int mobile_language_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
    }

    public class MobileLanguageTranslation
    {
        public int mobile_language_id { get; set; }
        public string language_code { get; set; }
        public string key { get; set; }
        public string value { get; set; }
        /// <summary>
        /// When this translation was last changed.
        /// </summary>
        public DateTime modified_date { get; set; }
    }

    public class NotificationPreference
    {
        /// <summary>
        /// Each preference is keyed by a notification type given as text.
        /// </summary>
        public string notification_type { get; set; }
        public bool is_enabled { get; set; }
    }

    public class NotificationPreferenceList
    {
        public List<NotificationPreference> preferences { get; set; }
    }
}
