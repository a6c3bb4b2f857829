namespace SELMELIN.POCOs
{
    /// <summary>What a batch import wrote: new values and replaced ones.</summary>
    public class ScorecardBatchImportResult
    {
        public bool success { get; set; }
        public int inserted { get; set; }
        public int updated { get; set; }
        public string message { get; set; }
    }
}
