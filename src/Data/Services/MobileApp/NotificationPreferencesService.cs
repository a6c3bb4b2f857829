/*
 * Saves and reads a person's per-type notification switches in notification_preference, keyed by
 * person, company and notification type. Saving upserts one row per entry, and reading returns the
 * stored rows for that person and company ordered by type.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Services.MobileApp
{
    public class NotificationPreferencesService : ServiceBase
    {
        public NotificationPreferencesService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Stores the person's preferences; null when nothing was given.</summary>
        public NotificationPreferenceList UpsertNoficationPreferencesByApi(NotificationPreferenceList list, int person_id, int company_id)
        {
            if (list == null || list.preferences == null)
                return null;
            // Each entry is its own statement, and the conflict clause overwrites is_enabled on an
            // existing key, so when a type appears twice in the list the later entry's value is
            // the one stored.
            foreach (var preference in list.preferences)
                Execute("insert into notification_preference (person_id, company_id, notification_type, is_enabled) " +
                    "values (@person_id, @company_id, @notification_type, @is_enabled) on conflict (person_id, company_id, notification_type) " +
                    "do update set is_enabled = excluded.is_enabled",
                    new { person_id, company_id, preference.notification_type, preference.is_enabled });
            // The list passed in is returned as it came; nothing is read back from the table.
            return list;
        }

        public NotificationPreferenceList getNoficationPreferencesByApi(int person_id, int company_id)
        {
            return new NotificationPreferenceList
            {
                preferences = Query<NotificationPreference>("select notification_type, is_enabled from notification_preference " +
                    "where person_id = @person_id and company_id = @company_id order by notification_type", new { person_id, company_id })
            };
        }
    }
}
