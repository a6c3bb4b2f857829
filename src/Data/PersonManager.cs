using System.Collections.Generic;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public class PersonManager : ServiceBase
    {
        public PersonManager(ApplicationDbContext context) : base(context)
        {
        }

        public List<CompanyStore> GetStoresByPersonID(int company_id, int person_id)
        {
            return CompanyManager.GetStoresByPersonID(company_id, person_id);
        }

        public List<CompanyStore> getWholeStores(int person_id, int company_id)
        {
            return CompanyManager.GetStoresByPersonID(company_id, person_id);
        }
    }
}
