namespace SELMELIN.Data.Services.Magazine
{
    public class NotificationBatchService : ServiceBase
    {
        public NotificationBatchService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The code of the person's time zone (e.g. "Europe/Athens"), "UTC" when none is set.</summary>
        public string GetTimezoneCodeByPersonId(int person_id)
        {
            return Scalar<string>("select coalesce((select t.code from person p join timezone t on t.timezone_id = p.timezone_id where p.person_id = @person_id), 'UTC')",
                new { person_id });
        }
    }
}
