/*
 * Holds a person's id together with their full name.
 */
namespace SELMELIN.POCOs.Campaign
{
    public class PersonImageThumb
    {
        public int person_id { get; set; }
        public string full_name { get; set; }
    }
}
