/*
 * Serves search categories and search items for the caller's company through three authenticated
 * GET actions. Each action reads the caller from Thread.CurrentPrincipal, resolves the caller's
 * companies, and passes the first company's id to one of two services. Any failure, including a
 * caller with no companies, is returned as a 500 whose body holds the concatenated error messages.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.Magazine;
using System.Web.Http.Description;
using SELMELIN.Data.Services.Magazine;
using Microsoft.Web.Http;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// Hidden from generated API descriptions. Each action still carries its own JWT filter.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiVersion("1.0")]
    public class SearchItemController : ApiController
    {
        /// <summary>
        /// To get Personal Manager
        /// </summary>
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// Built per controller instance from the same "PgSqlServices" and "FilesDb" connection
        /// strings as the other controllers. A missing entry fails construction.
        /// </summary>
        private SearchCategoryService searchCategoryService = new SearchCategoryService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        private SearchItemService searchItemService = new SearchItemService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        /// <summary>
        /// Returns the root search categories of the caller's first company. Authentication and
        /// company lookup work as in the product actions.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/searchitem/gettoplevelcategories")]
        [JWTAuthenticationFilter]
        public object GetTopLevelCategories()
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                return searchCategoryService.GetTopLevelCategories(companies[0].company_id); 
            }
            catch (Exception ex)
            {
                // Error body is "ERROR: " plus the outer and inner messages, joined with no
                // separator.
                string msg = "ERROR: ";
                msg = msg + ex.Message;
                if (ex.InnerException != null)
                {
                    msg = msg + ex.InnerException.Message;
                }

                throw new HttpResponseException(Request.CreateResponse(System.Net.HttpStatusCode.InternalServerError, msg));
            }
        }


        [HttpGet]
        [Route("api/v{version:apiVersion}/searchitem/getcategorydetail")]
        [JWTAuthenticationFilter]
        public object GetCategoryDetail(int category_id)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                // Argument order here is category id first and company id second, the reverse of
                // the product services. Swapping them would still compile, because both are ints.
                return searchCategoryService.GetSubCategoryDetails(category_id, companies[0].company_id);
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

        /// <summary>
        /// Lists the search items in one category, scoped to the caller's first company.
        /// </summary>
        [HttpGet]
        [Route("api/v{version:apiVersion}/searchitem/getitemsbycategory")]
        [JWTAuthenticationFilter]
        public object GetCategoryItems(int category_id)
        {
            try
            {
                var user = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;

                var manager = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var companies = manager.GetPersonCompanies(user.UserId);

                // Also takes the category id before the company id.
                return searchItemService.GetSearchItems(category_id, companies[0].company_id);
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
