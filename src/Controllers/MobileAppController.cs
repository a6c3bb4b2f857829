using System;
using System.Collections.Generic;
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
using SELMELIN.POCOs.Controls;
using SELMELIN.POCOs.Converters;
using SELMELIN.POCOs.ExtensionMethods;
using SELMELIN.POCOs.Grid;
using SELMELIN.POCOs.Nedadmin;
using SELMELIN.POCOs.Pharmimport;
using SELMELIN.POCOs.DTO.Pharmimport;
using SELMELIN.POCOs.Magazine;
using Microsoft.AspNet.Identity;
using Microsoft.Web.Http;
using QRCoder;
using SELMELIN.Data;
using Swashbuckle.Swagger.Annotations;
using System.Web.Http.Description;
using SELMELIN.POCOs.DTO.Account;
using Microsoft.Owin.Security;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.OAuth;
using SELMELIN.POCOs.DTO;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.ReasoningRepository;
using SELMELIN.POCOs.DTO.Reasoning;
using System.Net.Http;
using static System.String;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.Data.Services.MobileApp;
using SELMELIN.Data.Services.MobileApp.Language;
using SELMELIN.POCOs.Enums;

namespace SELMELIN.Api.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiVersion("1.0")]
    public class MobileAppController : ApiController
    {
        private PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());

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
                JWTAuthenticationIdentity claimsIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                var companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<CompanyPerson> persons = companyMng.GetPersonCompanies(claimsIdentity.UserId);

                return mobileAppPOIService.GetPOIListByCompanyId(persons[0].company_id);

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

                if (Searchdata == null || (Searchdata.longitude == "" && Searchdata.latitude == "" && Searchdata.location == "" && Searchdata.postcode == ""))
                {
                    return mobileAppPOIService.GetAllPOIListByLocation(persons[0].company_id);
                }
                else
                {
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
                int company_id = 1;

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

    }
}
