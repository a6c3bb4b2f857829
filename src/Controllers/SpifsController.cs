/*
 * HTTP PUT endpoints that drive SPIF value imports through SPIFService. Each builds the service
 * from the "PgSqlServices" connection string, the provider name "Npgsql" and the request's OWIN
 * database context, then returns the service result in an ApiResponse. On any exception the
 * response carries success false, the full exception text and an InternalServerError status code
 * in its body.
 */
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Data.SqlClient;
using System.Data.OleDb;
using Newtonsoft.Json;
using SELMELIN.POCOs.Enums;
using System.Net.Http.Headers;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.SpifNew;
using SELMELIN.POCOs.Api;
using SELMELIN.POCOs.SPIFNew;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// The filter on the class applies JWT authentication to every action, without per-method
    /// attributes.
    /// </summary>
    [ApiVersion("1.0")]
    [JWTAuthenticationFilter]
    public class SpifsController : ApiController
    {

        #region API

        [HttpPut]
        [Route("api/v{version:apiVersion}/spifs/importvaluesprestage")]
        public ApiResponse<ImportSpifValuePreStageResponse> ImportSpifValuePreStage()
        {
            // If the service throws, Result is left out of the error response below, so the client
            // gets only the message and status.
            ImportSpifValuePreStageResponse result = new ImportSpifValuePreStageResponse();

            try
            {
                var dbContext = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                // A missing "PgSqlServices" entry makes the indexer return null and ToString
                // throw, which the catch reports like any other failure.
                SPIFService service = new SPIFService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbContext);
                result = service.TokenInitiation();
                // StatusCode is a field of the returned object. The framework still sends the
                // serialized ApiResponse as a normal result.
                return new ApiResponse<ImportSpifValuePreStageResponse>() { success = true, Message = "Success", Result = result, StatusCode = HttpStatusCode.OK };
            }
            catch (Exception ex)
            {
                // ex.ToString() returns type, message and stack trace to the caller.
                return new ApiResponse<ImportSpifValuePreStageResponse>() { success = false, Message = ex.ToString(), StatusCode = HttpStatusCode.InternalServerError };
            }
        }

        [HttpPut]
        [Route("api/v{version:apiVersion}/spifs/beginimport")]
        public ApiResponse<bool> BeginImport(List<SPIFImportStage> importedData)
        {
            bool result = false;
            try {
                var dbContext = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                SPIFService service = new SPIFService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbContext);
                // Result carries whatever boolean InsertionToIntermediate returns. The fixed
                // argument 1 is passed unchanged to each of the three list-based service calls.
                result = service.InsertionToIntermediate(importedData, 1);
                return new ApiResponse<bool>() { success = true, Message = "Success", Result = result, StatusCode = HttpStatusCode.OK };
            }
            catch (Exception ex) {
                // On failure Result keeps its initial false, so clients can rely on success or
                // Result alike.
                return new ApiResponse<bool>() { success = false, Message = ex.ToString(), Result = result, StatusCode = HttpStatusCode.InternalServerError };
            }
        }

        [HttpPut]
        [Route("api/v{version:apiVersion}/spifs/completeimport")]
        public ApiResponse<bool> CompleteImport(List<SPIFImportStage> importedData)
        {
            bool result = false;
            try
            {
                var dbContext = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                SPIFService service = new SPIFService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbContext);
                // Same wrapping as BeginImport, but the rows go to UpdateIntermediate.
                result = service.UpdateIntermediate(importedData, 1);
                return new ApiResponse<bool>() { success = true, Message = "Success", Result = result, StatusCode = HttpStatusCode.OK };
            }
            catch (Exception ex)
            {
                return new ApiResponse<bool>() { success = false, Message = ex.ToString(), Result = result, StatusCode = HttpStatusCode.InternalServerError };
            }
        }

        [HttpPut]
        [Route("api/v{version:apiVersion}/spifs/importvalues")]
        public ApiResponse<bool> ImportSpifValues(List<SPIFImportStage> jsonToSend)
        {
            bool result = false;

            try
            {
                var dbContext = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                SPIFService service = new SPIFService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbContext);
                // The whole list goes to ImportBatch_ApiImport in one call. An exception partway
                // through is reported only as this method's error response.
                result = service.ImportBatch_ApiImport(jsonToSend, 1);
                return new ApiResponse<bool>() { success = true, Message = "Success", Result = result, StatusCode = HttpStatusCode.OK };
            }
            catch (Exception ex)
            {
                return new ApiResponse<bool>() { success = false, Message = ex.ToString(), Result = result, StatusCode = HttpStatusCode.InternalServerError };
            }
        }

        #endregion
    }
}
