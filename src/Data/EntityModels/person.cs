/*
 * Row shape of table person; columns fill properties of the same name, and nullable properties
 * take NULL columns as null. With no Table attribute, DataManager.SelectSingle would read it from
 * table person.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class person
    {
        public int person_id { get; set; }
        public string username { get; set; }
        /// <summary>
        /// Holds the value SaltedHash.Verify checks a typed password against.
        /// </summary>
        public string password_hash { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string mobile { get; set; }
        public int? timezone_id { get; set; }
        public int? default_pharmacy_id { get; set; }
        public int? default_mobile_language_id { get; set; }
        public int? min_favorite_pharmacy { get; set; }
        public string gender { get; set; }
        public int? skin_type { get; set; }
        public int? favorite { get; set; }
        public string preferences { get; set; }
        public int? interestedin { get; set; }
        public DateTime? birthdate { get; set; }
        public string employee_code { get; set; }
        /// <summary>
        /// Set together with device_token by ApplicationUserManager.UpdateDevice.
        /// </summary>
        public string device_type { get; set; }
        public string device_token { get; set; }
    }
}
