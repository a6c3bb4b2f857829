/*
 * A company's store with its name, description and a role_id.
 */
namespace SELMELIN.POCOs.Company
{
    public class CompanyStore
    {
        public int store_id { get; set; }
        public int company_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int role_id { get; set; }
    }
}
