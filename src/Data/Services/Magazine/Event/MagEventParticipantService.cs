using SELMELIN.POCOs.Magazine.Events;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventParticipantService : ServiceBase
    {
        public MagEventParticipantService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Records or updates the person's participation in an event of the company; false when the company has no such event.</summary>
        public bool UpsertMagEventParticipant(MagEventParticipantDTO model, int person_id, int company_id)
        {
            return Execute(
                "insert into mag_event_participant(event_id, person_id, participate) " +
                "select event_id, @person_id, @participate from mag_event where event_id = @event_id and company_id = @company_id " +
                "on conflict (event_id, person_id) do update set participate = excluded.participate",
                new { model.event_id, person_id, model.participate, company_id }) > 0;
        }
    }
}
