/*
 * Serves the mobile app's endpoints for points of interest, pharmacy search, languages and
 * translations, notification preferences and sign-in. Each endpoint hands its work to a service or
 * manager and returns that result as the response body. Endpoints with the JWT filter read the
 * caller from Thread.CurrentPrincipal, look up the caller's company links and use the company_id
 * of the first link. The other endpoints resolve a company from a UID in the request or use a
 * fixed company id. Every action has the same catch, which turns any exception into a 500 response
 * carrying the exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using BTInfra.Security.Hash;
using System.Security;
using System.Configuration;
using System.Net;
using System.Threading;
using SELMELIN.API.Results;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using Microsoft.AspNet.Identity;
using Microsoft.Web.Http;
using QRCoder;
using SELMELIN.Data;
using System.Web.Http.Description;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data.Services.Magazine;
using System.Net.Http;
using static System.String;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.Data.Services.MobileApp;
using SELMELIN.Data.Services.MobileApp.Language;
using SELMELIN.POCOs.Enums;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// Hidden from the API explorer and bound to API version 1.0. Every route template carries the
    /// version segment, so a path reads like api/v1.0/MobileApp/login.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiVersion("1.0")]
    public class MobileAppController : ApiController
    {
        /// <summary>
        /// Built when the controller is constructed, from the ApplicationDbContext stored in the
        /// current request's OWIN context. Only Login uses it, to find the signed-in person's
        /// stores.
        /// </summary>
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());

        /// <summary>
        /// Each service gets the same two configured connection strings, both with the Npgsql
        /// provider name. If either named entry is missing, the indexer returns null and ToString
        /// throws while the controller is being built, before any action's catch can run.
        /// </summary>
        private NotificationBatchService notificationBatchService = new NotificationBatchService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private MobileAppPOIService mobileAppPOIService = new MobileAppPOIService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private MobileLanguageService mobileLanguageService = new MobileLanguageService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private NotificationPreferencesService notificationPrefService = new NotificationPreferencesService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MobileApp/getPOIList")]
        public object GetPOIList()
        {
            try
            {
                // The JWT filter sets the principal before the action runs. If the identity is of
                // another type, the cast gives null and reading UserId throws into the catch.
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);

                // Only the first company link counts. A caller with no links makes persons[0]
                // throw, and the catch reports that as a 500.
                return mobileAppPOIService.GetPOIListByCompanyId(persons[0].company_id);

            }
            catch (Exception ex)
            {
                // The messages are joined with no separator, so "Timeout" with inner "Reset"
                // becomes "ERROR: TimeoutReset". Throwing HttpResponseException makes Web API send
                // this response as built, with status 500.
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Needs no token: getCompanyIDByUID resolves the company from the companyuid query value,
        /// which then feeds the same POI lookup as GetPOIList.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/MobileApp/getPOIListByCompanyUID")]
        public object GetPOIListByCompanyUID(string companyuid)
        {
            try
            {
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                int company_id = companyMng.getCompanyIDByUID(companyuid);

                return mobileAppPOIService.GetPOIListByCompanyId(company_id);

            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MobileApp/searchpharmacies")]
        public object Getsearchpharmacies(MobileAppPOISearchDTO Searchdata)
        {
            try
            {
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);

                // Only a missing body, or all four fields equal to "", returns every POI of the
                // company. A field that is null rather than "" is not equal to "", so a body with
                // null fields takes the filtered search.
                if (Searchdata == null || (Searchdata.longitude == "" && Searchdata.latitude == "" && Searchdata.location == "" && Searchdata.postcode == ""))
                {
                    return mobileAppPOIService.GetAllPOIListByLocation(persons[0].company_id);
                }
                else
                {
                    // All four search values go to the service unchanged as strings; none is
                    // parsed or checked here.
                    return mobileAppPOIService.GetPOIListByLocation(persons[0].company_id, Searchdata.postcode, Searchdata.location, Searchdata.latitude, Searchdata.longitude);
                }

            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MobileApp/getLanguageList")]
        public object GetLanguageList()
        {
            try
            {
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);
                // Requires a token, but GetMobileLanguages takes no company or user argument, so
                // every caller gets the same list.
                return mobileLanguageService.GetMobileLanguages();
            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }


        [HttpGet]
        [Route("api/v{version:apiVersion}/MobileApp/getLanguageTranslations")]
        public object getLanguageTranslations(string company_uid, string sync_date = "")
        {
            try
            {
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                int company_id = companyMng.getCompanyIDByUID(company_uid);
                return mobileLanguageService.GetMobileLanguageTranslations(company_id, sync_date);
            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }
        [HttpPost]
        [Route("api/v{version:apiVersion}/MobileApp/searchpharmacieswithoutlogin")]
        public object Getsearchpharmacieswithoutlogin(MobileAppPOISearchDTO Searchdata)
        {
            try
            {
                // No token is read on this route, so a fixed company id stands in for a caller's
                // company.
                int company_id = 1;

                // Coordinates are used whenever both are non-null, even if they are empty strings.
                // Otherwise the search goes by name and postcode.
                if (Searchdata.longitude != null && Searchdata.latitude != null)
                {
                    return mobileAppPOIService.GetAllPOIListBylatandlagWithoutLogin(company_id, Searchdata.longitude, Searchdata.latitude);
                }
                else
                {
                    return mobileAppPOIService.GetPOIListByLocationbypoiname(Searchdata.name, Searchdata.postcode, company_id);
                }

            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MobileApp/upsertNotificationPreference")]
        public object UpsertNotificationPreference(NotificationPreferenceList notificationpreferences)
        {
            try
            {
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);

                // The service gets the caller's user id and first company. A non-null service
                // result yields the success message; a null result makes the action return null.
                if (notificationPrefService.UpsertNoficationPreferencesByApi(notificationpreferences,claimsIdentity.UserId,persons[0].company_id) != null)
                    return new GenericResult<string>("Data updated Successfully");
                else
                    return null;

            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MobileApp/getNotificationPreferences")]
        public object getNotificationPreferences()
        {
            try
            {
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);

                // Reads preferences for the same user and first-company pair that
                // UpsertNotificationPreference writes.
                return notificationPrefService.getNoficationPreferencesByApi(claimsIdentity.UserId, persons[0].company_id);

            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>Signs a person of a company in and answers the token with the person's details.</summary>
        [HttpPost]
        [AllowAnonymous]
        [Route("api/v{version:apiVersion}/MobileApp/login")]
        public object Login(LoginCreds creds)
        {
            try
            {
                // Checked before any lookup, so a missing body or blank field answers 400 without
                // touching the database. The HttpResponseMessage is returned as an object and Web
                // API sends it as is.
                if (creds == null || IsNullOrWhiteSpace(creds.username) || IsNullOrWhiteSpace(creds.password) || IsNullOrWhiteSpace(creds.companyuid))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "username, password and companyuid are required");

                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                int company_id = companyMng.getCompanyIDByUID(creds.companyuid);
                SELMELIN.Data.EntityModels.person user = null;
                // A company_id of 0 from the UID lookup skips sign-in and leaves token null. An
                // unknown company and bad credentials therefore both end in the same 401. On
                // success, PasswordSignIn also fills user through the out parameter, and the rest
                // of the method relies on it.
                string token = company_id == 0 ? null : HttpContext.Current.GetOwinContext().Get<ApplicationSignInManager>().PasswordSignIn(creds.username, creds.password, company_id, out user);
                if (token == null)
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "Invalid username, password or company");

                // The device is registered only when the app sent a device token; device_type is
                // passed as given.
                if (!IsNullOrEmpty(creds.device_token))
                    HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>().UpdateDevice(user.person_id, creds.device_type, creds.device_token);
                // The first store found supplies store_id; with no store it becomes 0.
                var store = personMng.GetStoresByPersonID(company_id, user.person_id).FirstOrDefault();
                // The whole language list is loaded and searched for the user's default. With no
                // match, the id falls back to 0 and the code and title to null.
                var language = mobileLanguageService.GetMobileLanguages().FirstOrDefault(l => l.mobile_language_id == user.default_mobile_language_id);
                // Trim removes the joining space when a name part is empty: first_name "Ann" with
                // last_name "" gives "Ann".
                return new MobileUserInformation
                {
                    token = token,
                    username = user.username,
                    fullname = (user.first_name + " " + user.last_name).Trim(),
                    store_id = store == null ? 0 : store.store_id,
                    default_mobile_language_id = language == null ? 0 : language.mobile_language_id,
                    default_mobile_language_code = language == null ? null : language.code,
                    default_mobile_language_title = language == null ? null : language.title
                };
            }
            catch (Exception ex)
            {
                var msg = "ERROR: ";
                msg += ex.Message;
                if (ex.InnerException != null)
                    msg += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, msg));
            }
        }
    }
}
