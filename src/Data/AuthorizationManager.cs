using SELMELIN.Data.Services;
using SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    /// <summary>Permissions come from the roles a person has in stores (store_person.role_id, role_permission).</summary>
    public class AuthorizationManager : ServiceBase
    {
        public AuthorizationManager(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Whether a role of the person grants the permission; company_id / store_id -1: in any company / store.</summary>
        public bool UserHasPermissionByApi(ModulePermission module, PermissionType permission, int person_id, int company_id, int store_id, bool from_api, bool exception_returned)
        {
            return Scalar<bool>("select exists (select 1 from store_person sp join store s on s.store_id = sp.store_id join role_permission rp on rp.role_id = sp.role_id " +
                "where sp.person_id = @person_id and rp.module = @module and rp.permission = @permission and (@company_id = -1 or s.company_id = @company_id) " +
                "and (@store_id = -1 or sp.store_id = @store_id))", new { module = (int)module, permission = (int)permission, person_id, company_id, store_id });
        }
    }
}
