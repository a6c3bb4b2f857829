/*
 * Serves the mobile app's configuration and home page data over Web API. GetConfiguration turns a
 * company uid into a company id and returns a flat object of settings with fallback values. The
 * two home page actions take the JWT identity from the thread principal, look up that person's
 * companies and use only the first one as the scope for the home page service. The three service
 * fields are built with each controller instance. Every action's catch block logs the exception
 * with its stack frame line numbers and answers with a generic HTTP 500.
 */
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.MobileApp.HomePage;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// The {version:apiVersion} route segment has to match the declared version 1.0, and IgnoreApi
    /// keeps this controller out of the API explorer, so it does not appear in the Swagger
    /// document.
    /// </summary>
    [ApiVersion("1.0")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class AppConfigurationController : ApiController
    {

        /// <summary>
        /// This reads the ApplicationDbContext that Startup registers per OWIN context, so the
        /// controller can only be constructed inside a System.Web request where HttpContext.Current
        /// is set.
        /// </summary>
        CompanyManager cmpMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// Both connection strings are read from configuration by name, and each is paired with the
        /// "Npgsql" provider name; a missing entry makes the field initializer throw while the
        /// controller is being created.
        /// </summary>
        Data.Services.AppConfiguration.AppConfigurationSettingsServices appConfigurationSettingsService = new Data.Services.AppConfiguration.AppConfigurationSettingsServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        HomePageService homepage = new HomePageService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        /// <summary>
        /// This action has no JWTAuthenticationFilter, unlike the other two, so the caller
        /// identifies the company only through the companyuid query value.
        /// </summary>
        [Route("api/v{version:apiVersion}/appconfiguration/getconfiguration")]
        [HttpGet]
        public object GetConfiguration(string companyuid)
        {
            try
            {
                int company_id = cmpMng.getCompanyIDByUID(companyuid);
                var find_settings = appConfigurationSettingsService.GetDefaultConfiguration(company_id);
                // Each string falls back to "" when the settings are null or the field is empty,
                // and min_favorite_pharmacy falls back to 0, so these keys always carry a value.
                // min_version is taken from the iOS minimum version field.
                return new
                {
                    min_version = find_settings != null && !String.IsNullOrEmpty(find_settings.ios_minimum_version_required) ? find_settings.ios_minimum_version_required : "",
                    app_display_name = find_settings != null && !String.IsNullOrEmpty(find_settings.app_display_name) ? find_settings.app_display_name : "",
                    app_icon_url = find_settings != null && !string.IsNullOrEmpty(find_settings.icon) ? find_settings.icon : "",
                    logo = find_settings != null && !string.IsNullOrEmpty(find_settings.logo) ? find_settings.logo : "",
                    SupportEmail = find_settings != null && !string.IsNullOrEmpty(find_settings.SupportEmail) ? find_settings.SupportEmail : "",
                    min_favorite_pharmacy = find_settings!=null? find_settings.min_favorite_pharmacy : 0
                };
            }
            catch (Exception ex)
            {
                //########### Get all Exception Lines #########
                var trace = new System.Diagnostics.StackTrace(ex, true);
                string Separator = "|=>";
                string lineNumber = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber().ToString();
                lineNumber = Separator + "Sever: " + lineNumber + "\r\n";
                foreach (var frame in trace.GetFrames())
                {
                    string line = frame.GetFileLineNumber().ToString() + Separator;
                    lineNumber += line;
                }
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:AppConfigurationController:GetConfiguration", lineNumber);
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent("ERROR: An error has occured while processing your request"),
                    ReasonPhrase = "An error has occured while processing your request"
                };
                // HttpResponseException makes Web API send this response unchanged, so the client
                // sees only the generic text and the details stay in the log.
                throw new HttpResponseException(resp);
            }
        }

        [Route("api/v{version:apiVersion}/appconfiguration/GetHomepagedetail")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetHomePage(bool loadImage = true)
        {
            try
            {
                // The identity is cast with "as". If the principal is not a
                // JWTAuthenticationIdentity, _identity is null, the next line throws, and the
                // request ends in the 500 path.
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                // Only the first company of the person is used. An empty list makes the indexer
                // throw, which also ends in the 500 path.
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                // loadImage defaults to true when the query omits it and is passed through
                // unchanged.
                var response = homepage.GetAllHomepagedataList(c_list[0].company_id,loadImage);
                return response;
            }
            catch (Exception ex)
            {
                //########### Get all Exception Lines #########
                var trace = new System.Diagnostics.StackTrace(ex, true);
                string Separator = "|=>";
                string lineNumber = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber().ToString();
                lineNumber = Separator + "Sever: " + lineNumber + "\r\n";
                foreach (var frame in trace.GetFrames())
                {
                    string line = frame.GetFileLineNumber().ToString() + Separator;
                    lineNumber += line;
                }
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:AppConfigurationController:GetHomePage", lineNumber);
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent("ERROR: An error has occured while processing your request"),
                    ReasonPhrase = "An error has occured while processing your request"
                };
                throw new HttpResponseException(resp);
            }
        }

        /// <summary>
        /// The route segment is matched exactly as written, so clients have to call this exact
        /// spelling.
        /// </summary>
        [Route("api/v{version:apiVersion}/appconfiguration/gethomeoageitemimage")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetHomePageItemImage(int item_id)
        {
            try
            {
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                // The item id is passed together with the caller's first company id, and the
                // service result is returned as is.
                var response = homepage.GetHomepageItemImageById(item_id, c_list[0].company_id);
                return response;
            }
            catch (Exception ex)
            {
                //########### Get all Exception Lines #########
                var trace = new System.Diagnostics.StackTrace(ex, true);
                string Separator = "|=>";
                string lineNumber = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber().ToString();
                lineNumber = Separator + "Sever: " + lineNumber + "\r\n";
                foreach (var frame in trace.GetFrames())
                {
                    string line = frame.GetFileLineNumber().ToString() + Separator;
                    lineNumber += line;
                }
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:AppConfigurationController:GetHomePageItemImage", lineNumber);
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent("ERROR: An error has occured while processing your request"),
                    ReasonPhrase = "An error has occured while processing your request"
                };
                throw new HttpResponseException(resp);
            }
        }

    }
}
