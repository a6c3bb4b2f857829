/*
 * Handles event endpoints for authenticated mobile users: listing top-level categories, listing
 * the events in a category, reading one event's detail, and recording participation. Each action
 * reads the JWT identity from the thread principal, creates a CompanyManager over the per-request
 * ApplicationDbContext, and passes the person's first company id as scope to the matching service.
 * The category list and the event detail also pass the person's timezone code, which comes from
 * the notification batch service. Failures are logged with stack frame line numbers and turned
 * into a generic HTTP 500.
 */
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.Magazine.Event;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;


namespace SELMELIN.Api.Controllers
{
    [ApiVersion("1.0")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class EventController : ApiController
    {

        /// <summary>
        /// Each service field is built per controller instance from the same two named connection
        /// strings, each paired with the "Npgsql" provider name.
        /// </summary>
        EventCategoryService eventCategoryService = new EventCategoryService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        MagEventService magEventService = new MagEventService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        MagEventParticipantService magEventParticipantService = new MagEventParticipantService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        NotificationBatchService notificationBatchService = new NotificationBatchService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        [Route("api/v{version:apiVersion}/events/gettopleveleventcategories")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetTopLevelEventCategories(int status)
        {
            try
            {
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                // The company manager is created inside each action from the per-OWIN-context
                // ApplicationDbContext, not kept as a field.
                CompanyManager cmpMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                // Only the first entry is used. An empty list throws on the indexer and produces
                // the 500 response.
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                // The timezone code is looked up by person id and passed on to the service as is.
                string timezone_code=notificationBatchService.GetTimezoneCodeByPersonId(_identity.UserId);
                var result = eventCategoryService.GetTopLevelCategories(c_list[0].company_id, status, _identity.UserId, timezone_code);
                // Categories whose events collection is empty are dropped in place. For example,
                // categories A with 3 events and B with 0 events return only A.
                result.categories = result.categories.Where(x => x.events.Count() > 0).ToList();
                return result;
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
                // The source tag names the controller and action, so log entries from these
                // identical catch blocks can be told apart.
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:EventController:GetTopLevelEventCategories", lineNumber);
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent("ERROR: An error has occured while processing your request"),
                    ReasonPhrase = "An error has occured while processing your request"
                };
                // Throwing the prepared response makes Web API return it as the 500 result without
                // exposing the exception.
                throw new HttpResponseException(resp);
            }
        }

        [Route("api/v{version:apiVersion}/events/getbycategory")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetEventsByCategory(int category_id)
        {
            try
            {
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                CompanyManager cmpMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                // Unlike the category list and the detail, this call receives no timezone code,
                // only the company, the category and the caller's id.
                var result = magEventService.GetEventsByCategory(c_list[0].company_id, category_id, _identity.UserId);
                return result;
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
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:EventController:GetEventsByCategory", lineNumber);
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent("ERROR: An error has occured while processing your request"),
                    ReasonPhrase = "An error has occured while processing your request"
                };
                throw new HttpResponseException(resp);
            }
        }

        [Route("api/v{version:apiVersion}/events/detail")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetEvent(int event_id)
        {
            try
            {
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                CompanyManager cmpMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                string timezone_code = notificationBatchService.GetTimezoneCodeByPersonId(_identity.UserId);
                // The event is requested by id within the caller's first company, and the result
                // is returned without further filtering.
                var result = magEventService.GetEventById(event_id, c_list[0].company_id, _identity.UserId, timezone_code);
                return result;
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
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:EventController:GetEvent", lineNumber);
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
        /// A POST whose model is bound from the request body. A missing or unbindable body reaches
        /// the service as null.
        /// </summary>
        [Route("api/v{version:apiVersion}/events/participation")]
        [HttpPost]
        [JWTAuthenticationFilter]
        public object Participation(MagEventParticipantDTO model)
        {
            try
            {
                var _userPrincipal = Thread.CurrentPrincipal;
                JWTAuthenticationIdentity _identity = _userPrincipal.Identity as JWTAuthenticationIdentity;
                CompanyManager cmpMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var c_list = cmpMng.GetPersonCompanies(_identity.UserId);
                // The body model is handed to the participant service with the caller's id and
                // first company, and whatever the service returns becomes the response.
                var result= magEventParticipantService.UpsertMagEventParticipant(model, _identity.UserId, c_list[0].company_id);
                return result;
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
                ErrorHandler.ErrorLog(ex.ToString(), "SELMELIN.API:EventController:Participation", lineNumber);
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
