/*
 * Reads a person's companies, stores and the questionnaires they can fill in. Most queries go
 * through ServiceBase on the request's context. GetStoresByPersonID is static and uses
 * DataManager's fixed PgSqlServices connection, so PersonManager calls it without an instance. The
 * two questionnaire lookups share one private query and differ only by an extra SQL filter.
 */
using System.Collections.Generic;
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
            // Rows are ordered by company_id, so the list order is the same on each call.
            return Query<CompanyPerson>(
                "select cp.company_id, cp.person_id, c.uid as company_uid, c.name as company_name from company_person cp " +
                "join company c on c.company_id = cp.company_id where cp.person_id = @person_id order by cp.company_id",
                new { person_id });
        }

        public int getCompanyIDByUID(string uid)
        {
            // The uid has to match exactly, including case.
            return Scalar<int>("select company_id from company where uid = @uid", new { uid });
        }

        /// <summary>The stores (teams) of a person in a company.</summary>
        public static List<CompanyStore> GetStoresByPersonID(int company_id, int person_id)
        {
            // Uses the PgSqlServices connection directly rather than an instance context; role_id
            // is the person's role in each store.
            return DataManager.Query<CompanyStore>("select s.store_id, s.company_id, s.name, s.description, sp.role_id from store s join store_person sp on sp.store_id = s.store_id " +
                "where s.company_id = @company_id and sp.person_id = @person_id order by s.store_id",
                new { company_id, person_id });
        }

        /// <summary>The active questionnaires of a company assigned to one of the person's stores.</summary>
        public List<QuestionnaireHeader> GetAvailableQuestionnairesHeaders(int person_id, int company_id)
        {
            // An empty filter leaves the where clause as it is, so every matching questionnaire is
            // returned.
            return AvailableQuestionnairesHeaders("", new { person_id, company_id });
        }

        public List<QuestionnaireHeader> GetAvailableQuestionnairesHeadersById(int person_id, int company_id, int questionnaire_id)
        {
            // The extra condition joins the where clause after q.active, so the list holds at most
            // that one questionnaire, or is empty when it is not available to the person.
            return AvailableQuestionnairesHeaders(" and q.questionnaire_id = @questionnaire_id", new { person_id, company_id, questionnaire_id });
        }

        /// <summary>
        /// The filter is pasted into the SQL text, and parameters must supply person_id, company_id
        /// and every name the filter uses. The exists test lists a questionnaire once even when
        /// several of the person's stores have it.
        /// </summary>
        private List<QuestionnaireHeader> AvailableQuestionnairesHeaders(string filter, object parameters)
        {
            return Query<QuestionnaireHeader>(
                "select q.questionnaire_id, q.name, q.description from questionnaire q where q.company_id = @company_id and q.active" + filter +
                " and exists (select 1 from questionnaire_store qs join store_person sp on sp.store_id = qs.store_id " +
                "where qs.questionnaire_id = q.questionnaire_id and sp.person_id = @person_id) order by q.questionnaire_id",
                parameters);
        }
    }
}
