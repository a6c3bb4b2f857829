/*
 * Finds a person by username, ignoring case, for the forgotten-password path.
 */
using System.Linq;
using SELMELIN.Data.EntityModels;

namespace SELMELIN.Data.Services.Users
{
    public class UsersService : ServiceBase
    {
        public UsersService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>The person with that username (any case), or null.</summary>
        public person Forgotpassword(string username)
        {
            // lower() on both sides lets 'Ann' match 'ann'. If several rows match, the first one
            // returned is taken, and the query sets no order.
            return Query<person>("select * from person where lower(username) = lower(@username)", new { username }).FirstOrDefault();
        }
    }
}
