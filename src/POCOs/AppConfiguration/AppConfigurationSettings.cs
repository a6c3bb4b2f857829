/*
 * Per-company app settings: display name, icon, logo, SupportEmail, ios_minimum_version_required
 * and min_favorite_pharmacy.
 */
namespace SELMELIN.POCOs.AppConfiguration
{
    public class AppConfigurationSettings
    {
        public int settings_id { get; set; }
        public int company_id { get; set; }
        public string ios_minimum_version_required { get; set; }
        public string app_display_name { get; set; }
        public string icon { get; set; }
        public string logo { get; set; }
        public string SupportEmail { get; set; }
        public int min_favorite_pharmacy { get; set; }
    }
}
