/*
 * Reads a company's default mobile app settings through ServiceBase.
 */
using System.Linq;
using SELMELIN.POCOs.AppConfiguration;

namespace SELMELIN.Data.Services.AppConfiguration
{
    public class AppConfigurationSettingsServices : ServiceBase
    {
        public AppConfigurationSettingsServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The company's default app settings, null when it has none.</summary>
        public AppConfigurationSettings GetDefaultConfiguration(int company_id)
        {
            // support_email is renamed to SupportEmail to line up with its property; when several
            // rows are marked default, the one with the lowest settings_id wins.
            return Query<AppConfigurationSettings>(
                "select settings_id, company_id, ios_minimum_version_required, app_display_name, icon, logo, support_email as SupportEmail, min_favorite_pharmacy " +
                "from app_configuration_settings where company_id = @company_id and is_default order by settings_id limit 1",
                new { company_id }).FirstOrDefault();
        }
    }
}
