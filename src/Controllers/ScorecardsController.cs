using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Http;
using Microsoft.Web.Http;

using Newtonsoft.Json;

using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.Data.Services;
using Microsoft.AspNet.Identity.Owin;
 
namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// The filter on the class covers every action here, whereas the other controllers mark each
    /// action separately.
    /// </summary>
    [ApiVersion("1.0")]
    [JWTAuthenticationFilter]
    public class ScorecardsController : ApiController
    {

        /// <summary>
        /// initiates the import token and stamps the answer with the current time
        /// </summary>
        /// <returns>the token answer with its time set</returns>
        [Route("api/v{version:apiVersion}/scorecards/importvaluesprestage")]
        [HttpPut]
        public POCOs.ScorecardImportedValuesPreImportStageFirstAnswer ImportScorecardValuePreStage()
        {
            // Each call builds its own service on PgSqlServicesLongTimeOut rather than
            // PgSqlServices.
            POCOs.ScorecardImportedValuesPreImportStageFirstAnswer val = new ScorecardDataImportService(ConfigurationManager.ConnectionStrings["PgSqlServicesLongTimeOut"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").TokenInitiation(1);
            // The stamp uses server local time, is taken after the token is created, and replaces
            // any time the service set.
            val.time = DateTime.Now;
            return val;
        }


        /// <summary>
        /// Begins the Import Process
        /// inserts the sent data into the intermediate stage
        /// </summary>
        [Route("api/v{version:apiVersion}/scorecards/beginimport")]
        [HttpPut]
        public bool BeginImport(IEnumerable<POCOs.ScorecardsNew.ScorecardWebApiImportedValues> importedData)
        {
            // ToArray reads the posted sequence once. A missing body gives null here, and ToArray
            // throws, with no catch in this controller.
            return (new ScorecardDataImportService(ConfigurationManager.ConnectionStrings["PgSqlServicesLongTimeOut"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").InsertionToIntermediate(importedData.ToArray(), 1));

        }

        /// <summary>
        /// ends the import
        ///     updates the intermediate stage with the sent data
        /// </summary>
        [Route("api/v{version:apiVersion}/scorecards/completeimport")]
        [HttpPut]
        public bool CompleteImport(IEnumerable<POCOs.ScorecardsNew.ScorecardWebApiImportedValues> importedData)
        {
            return (new ScorecardDataImportService(ConfigurationManager.ConnectionStrings["PgSqlServicesLongTimeOut"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").UpdateIntermediate(importedData.ToArray(), 1));
        }
        /// <summary>
        /// for callers that just need to upsert an entire batch
        /// </summary>
        /// <returns>success or failure message</returns>
        [Route("api/v{version:apiVersion}/scorecards/importvalues")]
        [HttpPut]
        public POCOs.ScorecardBatchImportResult ImportScorecardValue(IEnumerable<POCOs.ScorecardsNew.ScorecardWebApiImportedValues> jsonToSend)
        {

            // This is a single-call alternative to the prestage, begin and complete sequence.
            return new ScorecardDataImportService(ConfigurationManager.ConnectionStrings["PgSqlServicesLongTimeOut"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").ImportBatch_ApiImport(jsonToSend.ToArray(), 1);
        }



        
    }
}
