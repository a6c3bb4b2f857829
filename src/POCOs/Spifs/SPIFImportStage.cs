using System;

namespace SELMELIN.POCOs.SPIFNew
{
    /// <summary>One SPIF amount earned by an employee for a period; token names the staged import it belongs to.</summary>
    public class SPIFImportStage
    {
        public Guid token { get; set; }
        public string spif_code { get; set; }
        public string employee_code { get; set; }
        public DateTime period { get; set; }
        public decimal amount { get; set; }
    }
}
