/*
 * Row shape of a time zone: its id, code and name.
 */
namespace SELMELIN.Data.EntityModels
{
    public class timezone
    {
        public int timezone_id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
    }
}
