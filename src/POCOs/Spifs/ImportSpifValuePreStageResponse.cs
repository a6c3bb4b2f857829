using System;

namespace SELMELIN.POCOs.SpifNew
{
    /// <summary>A new SPIF import token and when it was made.</summary>
    public class ImportSpifValuePreStageResponse
    {
        public Guid token { get; set; }
        public DateTime time { get; set; }
    }
}
