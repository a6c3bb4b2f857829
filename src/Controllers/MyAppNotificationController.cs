/*
 * Lets a signed-in app user mark one notification as handled and page through their notifications.
 * The notifications come from two lists kept by one queue service, background notifications and
 * the push queue. Getnotification merges whatever lists come back, sorts them newest first, counts
 * them before paging, and returns one page with that count and a sync timestamp. Both actions
 * resolve the caller from the JWT identity, and any exception becomes a 500 whose body is "ERROR:
 * " followed by the exception and inner messages.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.API.Results;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services.MobileApp;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MobileApp;
using System.Configuration;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Description;
using BTInfra.Security.Hash;
using System.Security;

namespace SELMELIN.Api.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class MyAppNotificationController : ApiController
    {
        /// <summary>
        /// Created per controller instance from the two configured connection strings with the
        /// Npgsql provider name; both actions use it.
        /// </summary>
        private MobileappBackgroundNotificationQueueService MobileAppQue = new MobileappBackgroundNotificationQueueService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/MyAppNotification/ChangestatusBackgroundNotificationQueue")]
        public object ChangestatusBackgroundNotificationQueue(int id, string code)
        {
            try
            {
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);
                // Only the exact, case-sensitive code "BackgroundNotification" updates the
                // background queue. Any other value, including null, updates the push queue entry
                // with that id.
                if (code == "BackgroundNotification")
                { return MobileAppQue.UpdateMobileappBackgroundNotificationQueue(id, claimsIdentity.UserId); }
                else
                {
                    return MobileAppQue.UpdatePushQueNotificationQueue(id, claimsIdentity.UserId);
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
        [Route("api/v{version:apiVersion}/MyAppNotification/getnotification")]
        public object Getnotification(InputNotificationDTO input)
        {
            try
            {
                int total_count = 0;
                // The page number is 1-based. With page_size 10 and page_no 3, skip is 20 and the
                // page holds items 21 to 30. A page_no of 0 gives a negative skip, which Skip
                // treats as 0.
                int skip = input.page_size * (input.page_no - 1);

                List<NotificationDTO> data = null;
                List<NotificationDTO> push_queue_data = null;
                MobileappBackgroundNotificationData returnDataobj = new MobileappBackgroundNotificationData();
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);
                if (input.create_date != "" && input.create_date != null)
                {
                    // The person and company ids come from the first company link rather than from
                    // claimsIdentity.UserId, and the whole input is passed through for the
                    // service's own filtering.
                    data = MobileAppQue.GetNotification(persons[0].person_id, persons[0].company_id, input);
                    push_queue_data = MobileAppQue.GetPushQue(persons[0].person_id, persons[0].company_id, input);
                }
                else
                {
                     data = MobileAppQue.GetNotification(persons[0].person_id, persons[0].company_id, input);
                    push_queue_data = MobileAppQue.GetPushQue(persons[0].person_id, persons[0].company_id, input);

                }
                // Either list may be null. Whichever lists exist are combined, and the total is
                // taken from the combined list before paging.
                if (data != null && push_queue_data != null)
                {
                    data = data.Concat(push_queue_data).ToList();
                    total_count = data.Count;
                    data = data.OrderByDescending(m => m.create_date).ToList();
                }
                else if (push_queue_data != null)
                {
                    data = push_queue_data;
                    total_count = data.Count;
                    data = data.OrderByDescending(m => m.create_date).ToList();
                }
                else if (data != null)
                {
                    total_count = data.Count;
                    data = data.OrderByDescending(m => m.create_date).ToList();
                }
                else if (push_queue_data == null && data == null)
                {
                    // With neither list present the page is empty and count stays 0.
                    data = new List<NotificationDTO>();
                }
                // Paging runs after the merge and sort, so a page can mix items from both sources
                // in date order.
                data=        data.Skip(skip).Take(input.page_size).ToList();
                returnDataobj.data = data;
                // DateTime.Now is the server's local time, taken after the queries have run.
                returnDataobj.syncDate = DateTime.Now ;
                returnDataobj.count = total_count;
                return returnDataobj;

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
