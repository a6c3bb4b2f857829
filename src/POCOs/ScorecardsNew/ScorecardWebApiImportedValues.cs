using System;

namespace SELMELIN.POCOs.ScorecardsNew
{
    /// <summary>One scorecard value of a store for a period; token names the staged import it belongs to.</summary>
    public class ScorecardWebApiImportedValues
    {
        public Guid token { get; set; }
        public string kpi_code { get; set; }
        public string store_code { get; set; }
        public DateTime period { get; set; }
        public decimal value { get; set; }
    }
}
