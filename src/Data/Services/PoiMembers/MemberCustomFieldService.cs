using System.Collections.Generic;
using SELMELIN.POCOs.PoiMember;

namespace SELMELIN.Data.Services.PoiMembers
{
    /// <summary>A company's custom profile fields and each person's values.</summary>
    public class MemberCustomFieldService : ServiceBase
    {
        public MemberCustomFieldService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Every custom field of the company, with the person's value (null when unset).</summary>
        public List<MemberCustomFieldVM> GetMemberCustomFields(int company_id, int person_id)
        {
            return Query<MemberCustomFieldVM>("select f.custom_field_id, f.name, v.value from member_custom_field f " +
                "left join member_custom_field_value v on v.custom_field_id = f.custom_field_id and v.person_id = @person_id " +
                "where f.company_id = @company_id order by f.custom_field_id", new { company_id, person_id });
        }

        /// <summary>Saves the person's values of those fields that belong to the company.</summary>
        public bool UpdateMemberCustomFieldList(List<MemberCustomFieldVM> fields, int person_id, int company_id)
        {
            foreach (var field in fields)
                Execute("insert into member_custom_field_value(custom_field_id, person_id, value) " +
                    "select custom_field_id, @person_id, @value from member_custom_field where custom_field_id = @custom_field_id and company_id = @company_id " +
                    "on conflict (custom_field_id, person_id) do update set value = excluded.value",
                    new { field.custom_field_id, person_id, field.value, company_id });
            return true;
        }
    }
}
