using System.Collections.Generic;
using System.Configuration;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public class CompanyManager : ServiceBase
    {
        public CompanyManager(ApplicationDbContext context) : base(context)
        {
        }

        public List<CompanyPerson> GetPersonCompanies(int person_id)
        {
            return Query<CompanyPerson>(
                "select cp.company_id, cp.person_id, c.uid as company_uid, c.name as company_name from company_person cp " +
                "join company c on c.company_id = cp.company_id where cp.person_id = @person_id order by cp.company_id",
                new { person_id });
        }

        public int getCompanyIDByUID(string uid)
        {
            return Scalar<int>("select company_id from company where uid = @uid", new { uid });
        }

        /// <summary>The stores (teams) of a person in a company.</summary>
        public static List<CompanyStore> GetStoresByPersonID(int company_id, int person_id)
        {
            return DataManager.Query<CompanyStore>(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql",
                "select s.store_id, s.company_id, s.name, s.description, sp.role_id from store s join store_person sp on sp.store_id = s.store_id " +
                "where s.company_id = @company_id and sp.person_id = @person_id order by s.store_id",
                new { company_id, person_id });
        }
    }
}
