/*
 * Serves the mobile app's languages and a company's translation strings, with an optional
 * incremental read: given a parseable sync date, only translations modified after it are returned.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Services.MobileApp.Language
{
    public class MobileLanguageService : ServiceBase
    {
        public MobileLanguageService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<MobileLanguage> GetMobileLanguages()
        {
            // Languages are shared by all companies; there is no company filter.
            return Query<MobileLanguage>("select mobile_language_id, code, title from mobile_language order by mobile_language_id");
        }

        /// <summary>The company's translations; only those changed after sync_date when it is given.</summary>
        public List<MobileLanguageTranslation> GetMobileLanguageTranslations(int company_id, string sync_date)
        {
            var sql = "select t.mobile_language_id, l.code as language_code, t.key, t.value, t.modified_date from mobile_language_translation t " +
                "join mobile_language l on l.mobile_language_id = t.mobile_language_id where t.company_id = @company_id";
            DateTime since;
            // A null, empty or unparseable sync_date falls back to the full list rather than
            // failing. DateTime.TryParse reads the string with the current culture, so the date
            // format must suit the server's culture.
            if (!DateTime.TryParse(sync_date, out since))
                return Query<MobileLanguageTranslation>(sql + " order by t.key", new { company_id });
            // The comparison is strict, so a translation modified exactly at since is not returned
            // again.
            return Query<MobileLanguageTranslation>(sql + " and t.modified_date > @since order by t.key", new { company_id, since });
        }
    }
}
