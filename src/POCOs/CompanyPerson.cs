/*
 * Links a person to a company, carrying the company's uid and name.
 */
namespace SELMELIN.POCOs
{
    public class CompanyPerson
    {
        public int company_id { get; set; }
        public int person_id { get; set; }
        public string company_uid { get; set; }
        public string company_name { get; set; }
    }
}
