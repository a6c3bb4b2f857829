using System;

namespace SELMELIN.POCOs.Magazine.Events
{
    /// <summary>An event as a person sees it: its dates in the person's time zone and whether the person takes part.</summary>
    public class MagEventDTO
    {
        public int event_id { get; set; }
        public int category_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public DateTime start_date { get; set; }
        public DateTime? end_date { get; set; }
        public int status { get; set; }
        public bool participate { get; set; }
    }
}
