/*
 * Issues one-day HS256 tokens that carry a user name and person_id. As a Web API filter, it
 * answers 401 to any request whose bearer token does not validate. Both sides build the key from
 * the JwtSecretKey app setting each time it is used. On success the identity is set on the thread,
 * on the HttpContext when there is one, and on the request context.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Microsoft.IdentityModel.Tokens;

namespace SELMELIN.Api
{
    /// <summary>Lets a request through only with "Authorization: Bearer" and a valid HS256 token; sets the JWTAuthenticationIdentity.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class JWTAuthenticationFilter : AuthorizationFilterAttribute
    {
        /// <summary>
        /// CreateToken writes this claim type and Validate reads it back, so both must use the same
        /// name.
        /// </summary>
        private const string UserIdClaim = "person_id";

        private static SymmetricSecurityKey SigningKey
        {
            get { return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["JwtSecretKey"])); }
        }

        public static string CreateToken(string userName, int userId)
        {
            var token = new JwtSecurityToken(
                claims: new[] { new Claim(ClaimTypes.Name, userName), new Claim(UserIdClaim, userId.ToString()) },
                expires: DateTime.UtcNow.AddDays(1),
                signingCredentials: new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var authorization = actionContext.Request.Headers.Authorization;
            // A missing header or any other scheme leaves identity null. The == comparison is
            // case-sensitive, so "bearer" is rejected.
            var identity = authorization != null && authorization.Scheme == "Bearer" ? Validate(authorization.Parameter) : null;
            if (identity == null)
            {
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, "Invalid or missing token");
                // Setting Response and returning stops the action from running.
                return;
            }
            // Passing null for roles gives a principal with no roles.
            var principal = new GenericPrincipal(identity, null);
            Thread.CurrentPrincipal = principal;
            if (HttpContext.Current != null)
                HttpContext.Current.User = principal;
            // Web API reads the principal from here, so this line is needed even when
            // Thread.CurrentPrincipal is set.
            actionContext.RequestContext.Principal = principal;
        }

        private static JWTAuthenticationIdentity Validate(string token)
        {
            try
            {
                SecurityToken validated;
                // CreateToken sets no issuer or audience, so those checks are off. The signature,
                // and by the library's default the expiry, are still checked.
                var claims = new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = SigningKey
                }, out validated);
                // A missing name or person_id claim, or a person_id that is not numeric, throws
                // here. The catch below turns that into null, which leads to a 401.
                return new JWTAuthenticationIdentity(claims.FindFirst(ClaimTypes.Name).Value)
                {
                    UserId = int.Parse(claims.FindFirst(UserIdClaim).Value)
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
