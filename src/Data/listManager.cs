/*
 * Supplies dropdown data for a company: roles, departments, task categories, time zones, and store
 * colleagues grouped by role. Both assignee methods share StoreUsersGroupedByRole and differ only
 * in an SQL condition appended to its where clause.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class listManager : ServiceBase
    {
        /// <summary>
        /// Connects through the context's connection string using the Npgsql provider.
        /// </summary>
        public listManager(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>The company's roles whose people tasks may be handed to.</summary>
        public List<Generic_DropdownList> SearchReassignmentRoles(int company_id)
        {
            return Query<Generic_DropdownList>("select role_id as id, description as text from role where company_id = @company_id order by description", new { company_id });
        }

        /// <summary>The other people of the store with one of the roles, grouped by role.</summary>
        public GenericOptgroupOption AvailableAssigneesFromTeamGroupedByRoleforAPI(int store_id, int company_id, List<Generic_DropdownList> roles, int person_id)
        {
            // An empty condition leaves the base filter as it is.
            return StoreUsersGroupedByRole(store_id, company_id, roles, person_id, "");
        }

        /// <summary>As AvailableAssigneesFromTeamGroupedByRoleforAPI, only those on today's shift (work_shift).</summary>
        public GenericOptgroupOption TodayWorkingStoreUsersGroupedByRole(int store_id, int company_id, List<Generic_DropdownList> roles, int person_id)
        {
            // The subquery refers to the alias sp from StoreUsersGroupedByRole's query, so that
            // alias must stay as it is.
            return StoreUsersGroupedByRole(store_id, company_id, roles, person_id,
                " and exists (select 1 from work_shift w where w.store_id = sp.store_id and w.person_id = sp.person_id and w.work_date = current_date)");
        }

        private GenericOptgroupOption StoreUsersGroupedByRole(int store_id, int company_id, List<Generic_DropdownList> roles, int person_id, string where)
        {
            // Leaves out the calling person and checks that the store belongs to the company. The
            // role ids go in as one array for any(). Missing name parts become empty and the
            // result is trimmed, so a first name of "Ann" with a null last name gives "Ann".
            var people = Query<RoleMember>("select sp.role_id, p.person_id as id, trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as text " +
                "from store_person sp join store s on s.store_id = sp.store_id join person p on p.person_id = sp.person_id " +
                "where sp.store_id = @store_id and s.company_id = @company_id and sp.person_id <> @person_id and sp.role_id = any(@role_ids)" + where + " order by text",
                new { store_id, company_id, person_id, role_ids = roles.Select(r => r.id).ToArray() });
            var result = new GenericOptgroupOption();
            // Groups follow the order of the roles list, and roles with nobody in them are
            // dropped. Example: with roles [Manager, Clerk] and only clerks found, there is one
            // group, "Clerk", whose options are in name order.
            foreach (var role in roles.Where(r => people.Any(p => p.role_id == r.id)))
                result.groups.Add(new GenericOptgroupOption { label = role.text, options = people.Where(p => p.role_id == role.id).Select(p => new Generic_DropdownList { id = p.id, text = p.text }).ToList() });
            return result;
        }

        /// <summary>
        /// Carries role_id from the query so people can be sorted into groups. It is then copied
        /// into a plain Generic_DropdownList without that field.
        /// </summary>
        private class RoleMember : Generic_DropdownList
        {
            public int role_id { get; set; }
        }

        public List<Generic_DropdownList> SearchCompanyDepartments(int company_id)
        {
            return Query<Generic_DropdownList>("select department_id as id, description as text from department where company_id = @company_id order by description", new { company_id });
        }

        public List<Generic_DropdownList> SearchTaskCategories(int company_id)
        {
            return Query<Generic_DropdownList>("select category_id as id, description as text from task_category where company_id = @company_id order by description", new { company_id });
        }

        public List<timezone> TimeZoneList()
        {
            // timezone_id breaks ties between identical names so the order stays stable.
            return Query<timezone>("select timezone_id, code, name from timezone order by name, timezone_id");
        }
    }
}
