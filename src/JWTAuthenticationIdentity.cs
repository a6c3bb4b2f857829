/*
 * An identity holding a user name and a numeric UserId. The constructor sets only the name, so
 * UserId stays 0 until it is assigned.
 */
using System.Security.Principal;

namespace SELMELIN.Api
{
    public class JWTAuthenticationIdentity : GenericIdentity
    {
        public string UserName { get; set; }
        public int UserId { get; set; }

        public JWTAuthenticationIdentity(string userName)
            : base(userName)
        {
            this.UserName = userName;
            
        }
    }
}
