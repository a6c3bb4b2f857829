/*
 * Exposes two authenticated wallet endpoints. One reads the account details of the caller's first
 * company entry, and the other forwards a notification-queue id with the caller's id to the
 * mobile-app queue service. Both resolve the caller from Thread.CurrentPrincipal and look up the
 * caller's companies, and any exception is returned as a 500 with the joined error messages. Both
 * services are created per controller instance from the "PgSqlServices" and "FilesDb" connection
 * strings.
 */
namespace SELMELIN.Api.Controllers
{
    using System;
    using System.Configuration;
    using System.Net.Http;
    using System.Threading;
    using System.Web;
    using System.Web.Http;

    using Microsoft.AspNet.Identity.Owin;
    using Newtonsoft.Json;

    using POCOs;

    using SELMELIN.Data;
    using SELMELIN.Data.Entity;
    using SELMELIN.Data.Services;
    using SELMELIN.POCOs.MyWallet.MyWalletEnteries;
    using System.Web.Http.Description;
    using SELMELIN.Data.Services.MyWallet.MyWalletEnteries;
    using Data.Services.MobileApp;

     /// <summary>
     /// Hidden from generated API descriptions. The JWT filter is applied per action instead of on
     /// the class.
     /// </summary>
     [ApiExplorerSettings(IgnoreApi = true)]
    public class MyWalletController : ApiController
	{
		/// <summary>
        /// To get Personal Manager
        /// </summary>
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// Reads wallet account data. It is constructed per instance, so a missing connection
        /// string fails construction before any action runs.
        /// </summary>
        private AccountService MywalletAccountService = new AccountService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private MobileappBackgroundNotificationQueueService MobileAppQue = new MobileappBackgroundNotificationQueueService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                 
        [HttpGet]
        [Route("api/v{version:apiVersion}/MyWallet/getMyWalletAccountDetail")]
        [JWTAuthenticationFilter]
        public object GetMyWalletAccountDetail()
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);
                
                // Takes both the person id and the company id from the first company record, not
                // from the token's UserId.
                return  MywalletAccountService.GetWalletAccountDetails(companies[0].person_id, companies[0].company_id);
            }
            catch (Exception ex)
            {
                // Error body is "ERROR: " followed by the outer and inner messages with no
                // separator. For example, "Failed." and "denied" give "ERROR: Failed.denied".
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }

        /// <summary>
        /// Although it is a GET, this action calls the queue service's update method and returns
        /// its result.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/MyWallet/getUpdateMobileappBackgroundNotificationQueue")]
        [JWTAuthenticationFilter]
        public object GetUpdateMobileappBackgroundNotificationQueue(int id)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
               
                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                // Passes the queue entry id together with the caller's token UserId. An empty
                // company list still throws on the line above and produces a 500.
                return  MobileAppQue.UpdateMobileappBackgroundNotificationQueue(id, user.UserId); 
            }
            catch (Exception ex)
            {
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }
    }
 
}
