namespace SELMELIN.Data.Services.Push
{
    /// <summary>The push messages sent to the app (table push_queue; status 0 unread, 1 read).</summary>
    public class PushQueueService : ServiceBase
    {
        public PushQueueService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Marks the push message (of person_id, when it is given) read; false when there is none with that id.</summary>
        public bool UpdatePushQueueStatus(int push_id, int? person_id = null)
        {
            return Execute("update push_queue set status = 1 where push_id = @push_id and (cast(@person_id as int) is null or person_id = @person_id)", new { push_id, person_id }) > 0;
        }
    }
}
