/*
 * Reads a person's notifications from two tables, the background notification queue and the push
 * queue, and marks them read. Both reads go through one private query that takes the table and id
 * column from its public callers. That query labels each row with a fixed code so callers can tell
 * the sources apart, and filters by person, company and an optional creation cutoff. Marking a
 * push message read is handed to a PushQueueService built with this service's own connection
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELMELIN.Data.Services.Push;
using SELMELIN.POCOs.MobileApp;

namespace SELMELIN.Data.Services.MobileApp
{
    /// <summary>A person's in-app (background) notifications and push messages; status 0 unread, 1 read.</summary>
    public class MobileappBackgroundNotificationQueueService : ServiceBase
    {
        public MobileappBackgroundNotificationQueueService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Marks the person's background notification read; false when the person has none with that id.</summary>
        public bool UpdateMobileappBackgroundNotificationQueue(int id, int person_id)
        {
            return Execute("update mobileapp_background_notification_queue set status = 1 where id = @id and person_id = @person_id", new { id, person_id }) > 0;
        }

        public bool UpdatePushQueNotificationQueue(int id, int person_id)
        {
            // A new PushQueueService is created on each call, with the same main and files
            // connection settings.
            return new PushQueueService(connString, provider, filesConnString, filesProvider).UpdatePushQueueStatus(id, person_id);
        }

        /// <summary>The person's background notifications, newest first; only those created after input.create_date when it is a date.</summary>
        public List<NotificationDTO> GetNotification(int person_id, int company_id, InputNotificationDTO input)
        {
            return Notifications("mobileapp_background_notification_queue", "id", "BackgroundNotification", person_id, company_id, input);
        }

        /// <summary>The person's push messages, as GetNotification.</summary>
        public List<NotificationDTO> GetPushQue(int person_id, int company_id, InputNotificationDTO input)
        {
            return Notifications("push_queue", "push_id", "PushNotification", person_id, company_id, input);
        }

        private List<NotificationDTO> Notifications(string table, string idColumn, string code, int person_id, int company_id, InputNotificationDTO input)
        {
            DateTime parsed;
            // A create_date that does not parse with the invariant culture leaves since null, and
            // coalesce then compares against '-infinity', so every row of the person passes; a
            // parsed value keeps only strictly newer rows.
            DateTime? since = DateTime.TryParse(input.create_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? parsed : (DateTime?)null;
            // table and idColumn are spliced into the SQL text, so they come only from the
            // constant names in GetNotification and GetPushQue; idColumn is aliased to id so both
            // tables fill the same NotificationDTO.
            return Query<NotificationDTO>("select " + idColumn + " as id, @code as code, title, message, status, create_date from " + table +
                " where person_id = @person_id and company_id = @company_id and create_date > coalesce(cast(@since as timestamp), '-infinity') order by create_date desc",
                new { code, person_id, company_id, since });
        }
    }
}
