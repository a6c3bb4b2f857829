namespace SELMELIN.POCOs.Magazine.Events
{
    /// <summary>Body of POST events/participation: whether the signed-in person takes part in the event.</summary>
    public class MagEventParticipantDTO
    {
        public int event_id { get; set; }
        public bool participate { get; set; }
    }
}
