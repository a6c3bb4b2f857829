/*
 * A person's team, identified by store, and their role in it. role_id is null when no role is set.
 */
namespace SELMELIN.POCOs.PersonCompanyRole
{
    public class PersonRoleByTeam
    {
        public int store_id { get; set; }
        public string team_description { get; set; }
        public int? role_id { get; set; }
        public string role_description { get; set; }
    }
}
