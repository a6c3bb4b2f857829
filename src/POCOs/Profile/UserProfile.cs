/*
 * UserProfile gathers a person's account and contact data, custom fields, pharmacies, language,
 * beauty profile, order and reward totals, and store role in one shape. PreferencesDtO is its list
 * entry for preferences. profileImage reports the outcome of an image change.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.PoiMember;

namespace SELMELIN.POCOs.Profile
{
    public class UserProfile
    {
        public int person_id { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string mobile { get; set; }
        public int? timezone_id { get; set; }
        public string image { get; set; }
        public string profile_image { get; set; }
        public List<MemberCustomFieldVM> memberCustomFields { get; set; }
        public int? default_pharmacy_id { get; set; }
        public string default_pharmacy_name { get; set; }
        public int? default_mobile_language_id { get; set; }
        public int? min_favorite_pharmacy { get; set; }
        public List<int> favouritePharmacy { get; set; }
        public string gender { get; set; }
        /// <summary>
        /// skin_type, favorite and interestedin hold the numbers of the matching Enums types. Each
        /// *_name field beside them carries the text for the same value, for example 2 with "Dry".
        /// </summary>
        public int? skin_type { get; set; }
        public string skin_type_name { get; set; }
        public int? favorite { get; set; }
        public string favorite_name { get; set; }
        public int? interestedin { get; set; }
        public string interestedin_name { get; set; }
        /// <summary>
        /// Each entry pairs a preference id with its name.
        /// </summary>
        public List<PreferencesDtO> listofpreferences { get; set; }
        public int total_order { get; set; }
        public int total_reward { get; set; }
        public DateTime? birthdate { get; set; }
        public string store { get; set; }
        public string rolename { get; set; }
        public string employee_code { get; set; }
        public bool? resetCartItem { get; set; }
    }

    public class PreferencesDtO
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// The result of a profile image change: the image, a message in messege, and whether it
    /// succeeded.
    /// </summary>
    public class profileImage
    {
        public string image { get; set; }
        public string messege { get; set; }
        public bool success { get; set; }
    }
}
