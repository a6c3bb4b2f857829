using System;

namespace SELMELIN.POCOs
{
    /// <summary>A new scorecard import token and when it was made.</summary>
    public class ScorecardImportedValuesPreImportStageFirstAnswer
    {
        public Guid token { get; set; }
        public DateTime time { get; set; }
    }
}
