/*
 * Looks up a person by user name within one company, checks the password against the stored salted
 * hash, and on success issues a JWT for that person. ApplicationSignInManager holds an
 * ApplicationUserManager and delegates the lookup to it. The two Create factories each take their
 * dependency from the OWIN context: the user manager takes ApplicationDbContext, and the sign-in
 * manager takes the user manager. Both types must therefore be registered there in that order.
 * Dispose on both types does nothing.
 */
using System;
using System.Linq;
using BTInfra.Security.Hash;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Services;

namespace SELMELIN.Api
{
    /// <summary>Finds people and checks their passwords.</summary>
    public class ApplicationUserManager : ServiceBase, IDisposable
    {
        /// <summary>
        /// Hands the request's context to ServiceBase, whose Query and Execute the methods below
        /// run their SQL through.
        /// </summary>
        public ApplicationUserManager(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Has the callback shape used by OWIN's CreatePerOwinContext, and reads the
        /// ApplicationDbContext already registered for the request.
        /// </summary>
        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            return new ApplicationUserManager(context.Get<ApplicationDbContext>());
        }

        /// <summary>The person of that company with that user name and password, else null.</summary>
        public person Find(string userName, string password, int company_id)
        {
            // The join keeps only people linked to that company, and lowering both sides makes the
            // user name match regardless of case.
            var user = Query<person>("select p.* from person p join company_person cp on cp.person_id = p.person_id " +
                "where lower(p.username) = lower(@userName) and cp.company_id = @company_id", new { userName, company_id }).FirstOrDefault();
            // The hash is only checked when a row was found, so an unknown name and a wrong
            // password both give null and cannot be told apart.
            return user != null && SaltedHash.Verify(password, user.password_hash) ? user : null;
        }

        public void UpdateDevice(int person_id, string device_type, string device_token)
        {
            // Both columns are overwritten together; an unknown person_id updates no row and is
            // not reported.
            Execute("update person set device_type = @device_type, device_token = @device_token where person_id = @person_id",
                new { person_id, device_type, device_token });
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Signs a person in: checks the password through ApplicationUserManager and issues the token.</summary>
    public class ApplicationSignInManager : IDisposable
    {
        private readonly ApplicationUserManager userManager;

        public ApplicationSignInManager(ApplicationUserManager userManager)
        {
            this.userManager = userManager;
        }

        public static ApplicationSignInManager Create(IdentityFactoryOptions<ApplicationSignInManager> options, IOwinContext context)
        {
            // Needs ApplicationUserManager registered in the OWIN context before this factory
            // runs.
            return new ApplicationSignInManager(context.Get<ApplicationUserManager>());
        }

        /// <summary>The token for that person, or null when the user name or password is wrong.</summary>
        public string PasswordSignIn(string userName, string password, int company_id, out person user)
        {
            user = userManager.Find(userName, password, company_id);
            // The token uses the user name as stored, not as typed.
            return user == null ? null : JWTAuthenticationFilter.CreateToken(user.username, user.person_id);
        }

        public void Dispose()
        {
        }
    }
}
