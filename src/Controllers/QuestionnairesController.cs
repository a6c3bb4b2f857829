/*
 * Web API endpoints for a mobile client, all behind the JWT filter, which read the caller's user
 * ID from the identity on Thread.CurrentPrincipal. The two read endpoints take the caller's first
 * company, fetch questionnaire headers for it, load full mobile data for each one, and attach the
 * caller's store IDs. Answer submission creates a record only for a mobile answer ID the database
 * does not already map to an answer. The two upload endpoints stream the request body to disk
 * under ~/zipCache. One wraps the body in a new GUID-named zip; the other saves it as-is in a
 * per-user subfolder. Failures become HTTP error responses rather than escaping.
 */
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Enums;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Http.Description;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// Kept out of generated API descriptions and bound to API version 1.0, which fills the
    /// {version:apiVersion} segment of every route below.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true), ApiVersion("1.0")]
    public class QuestionnairesController : ApiController
    {

        private const int BUFFER_SIZE = 10 * 1024;

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/questionnaires/getavailablequestionnaires")]
        public object GetAvailableQuestionnaires()
        {
            // Any failure ends in a 500 whose body is a text message. That includes a caller with
            // no companies, where personCompanies[0] throws.
            try
            {
                // The identity is expected to be set by the JWT filter. If it is another type, the
                // "as" cast yields null and reading UserId throws into the catch below.
                JWTAuthenticationIdentity identity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                CompanyManager companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                QuestionnaireManager questionnaireMng = new QuestionnaireManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                // Only the first company returned is used for the header query, the store lookup
                // and every per-questionnaire load.
                var personCompanies = companyMng.GetPersonCompanies(identity.UserId);
                var Questionnaires = companyMng.GetAvailableQuestionnairesHeaders(identity.UserId, personCompanies[0].company_id);
                List<FullQuestionnaireDTO> returnValues = new List<FullQuestionnaireDTO>();
                // Stores are fetched once, so every returned questionnaire carries the same
                // RelatedTeamsIDs list of store IDs.
                var relatedTeams = CompanyManager.GetStoresByPersonID(personCompanies[0].company_id, identity.UserId);
                foreach (var item in Questionnaires)
                {
                    var response = questionnaireMng.GetAvailableQuestionnaireMobileData(item.questionnaire_id, personCompanies[0].company_id);
                    response.RelatedTeamsIDs = relatedTeams.Select(t => t.store_id).ToList();
                    returnValues.Add(response);
                }

                return returnValues;
            }
            catch (Exception ex)
            {
                // Outer and inner messages are joined with no separator. For example, outer
                // "Failed." and inner "Timeout" give "ERROR: Failed.Timeout".
                string ms = "ERROR: ";
                ms += ex.Message;
                if (ex.InnerException != null)
                {
                    ms += ex.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, ms));
            }
        }

        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/questionnaires/submitmobileevaluationanswer")]
        [ActionName("SubmitMobileEvaluationAnswer")]
        public EvaluationAnswerSubmitResponse SubmitMobileEvaluationAnswer(MobileEvaluationAnswerDTO data)
        {
            JWTAuthenticationIdentity identity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            CompanyManager companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
            QuestionnaireManager questionnaireMng = new QuestionnaireManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
            // FirstOrDefault lets a user with no company get error code 30 in the response instead
            // of an exception. This method has no try/catch, so exceptions from the managers reach
            // the framework.
            CompanyPerson personCompany = companyMng.GetPersonCompanies(identity.UserId).FirstOrDefault();
            if (personCompany == null)
            {
                return new EvaluationAnswerSubmitResponse(false, 30, "User could not be located")
                {
                    mobile_answer_id = data.mobile_answer_id.ToString(),
                    questionnaire_id = data.questionnaire_id
                };
            }
            else if (questionnaireMng.GetQuestionnaireAnswerIDFromMobileID(data.mobile_answer_id) == 0)
            {
                // A return of 0 from the lookup means no stored answer maps to this mobile ID, so
                // a new one is created for the caller's person and company. The response is
                // stamped with the client's mobile ID and questionnaire ID so the client can match
                // it to what it sent.
                var mobileEval = questionnaireMng.CreateMobileEvaluationAnswer(data, personCompany.person_id, personCompany.company_id);
                mobileEval.mobile_answer_id = data.mobile_answer_id.ToString();
                mobileEval.questionnaire_id = data.questionnaire_id;
                return mobileEval;
            }
            else
            {
                // A mobile ID already known is answered with success and code 10 and nothing is
                // written. A resent submission therefore creates no second record.
                return new EvaluationAnswerSubmitResponse(true, 10, "Update not supported yet")
                {
                    mobile_answer_id = data.mobile_answer_id.ToString(),
                    questionnaire_id = data.questionnaire_id
                };
            }
        }

        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/questionnaires/uploadattachmentanswer")]
        [ActionName("UploadAttachmentAnswer")]
        public HttpResponseMessage UploadAttachmentAnswer(int answerId, string fileName)
        {
            try
            {
                // Get the Path to the Cache Folder (where we are going to put the zip file)
                string filePath = null;
                // MapPath resolves the virtual path to a physical folder under the application
                // root.
                string _tempFolderPath = HostingEnvironment.MapPath("~/zipCache");

                // Check that the Cache Folder exists - if not create it
                if (!Directory.Exists(_tempFolderPath))
                {
                    Directory.CreateDirectory(_tempFolderPath);
                }

                try
                {
                    // A fresh GUID names each zip, so concurrent or repeated uploads never share a
                    // file. answerId and fileName only affect the entry name inside it.
                    filePath = Path.Combine(_tempFolderPath, $"{Guid.NewGuid()}.zip" );
                }
                catch (Exception ex)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotImplemented, ex);
                }

                // Create a stream for the file
                using (Stream inputStream = Request.Content.ReadAsStreamAsync().Result)
                {
                    // CreateNew throws if the file already exists rather than overwriting it.
                    using (FileStream fs = new FileStream(filePath, FileMode.CreateNew))
                    using (ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Create))
                    {
                        // Entry name is "{answerId}_{fileName}". For example, 42 and "photo.jpg"
                        // give "42_photo.jpg".
                        var entry = archive.CreateEntry(String.Format("{0}_{1}", answerId, fileName)); // fileName accesed from parameter

                        int totalReadBytes = 0;

                        using (Stream entryStream = entry.Open())
                        {
                            int readBytes = 0;
                            byte[] buffer = new byte[2096];

                            // Copies the body in 2096-byte chunks, counting bytes so an empty body
                            // can be detected after the entry is closed.
                            while ((readBytes = inputStream.Read(buffer, 0, 2096)) > 0)
                            {
                                totalReadBytes = totalReadBytes + readBytes;
                                entryStream.Write(buffer, 0, readBytes);
                            }

                            entryStream.Flush();
                            entryStream.Close();
                        }

                        if (totalReadBytes == 0)
                        {
                            // The archive is disposed first so its handle on the file is released
                            // before deletion. The thrown exception becomes a 400 in the outer
                            // catch.
                            archive.Dispose();
                            File.Delete(filePath);
                            throw new Exception("No file attached to request");
                        }
                    }
                }

                // The zip stays in the cache folder. Nothing here returns or records its path.
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                // Every exception not handled above, including an empty body, is returned as 400
                // with the exception details.
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, ex);
            }
        }
        [HttpPost]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/questionnaires/uploadzipattachments")]
        [ActionName("UploadZipAttachments")]
        public HttpResponseMessage UploadZipAttachments(string fileName)
        {
            try
            {
                // Get the Path to the person's folder in the Cache Folder (where we are going to put the zip file)
                string filePath = null;
                // Each user gets a subfolder named by their UserId, so same-named files from
                // different users do not collide.
                string _tempFolderPath = Path.Combine(HostingEnvironment.MapPath("~/zipCache"), (Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity).UserId.ToString());

                // Check that the Cache Folder exists - if not create it
                if (!Directory.Exists(_tempFolderPath))
                {
                    Directory.CreateDirectory(_tempFolderPath);
                }               

                try {
                    // GetFileName keeps only the last path segment, so "a/b/x.zip" becomes "x.zip"
                    // and the file lands directly in the user's folder.
                    fileName = Path.GetFileName(fileName);
                    // The .zip check ignores case: "DATA.ZIP" is kept as-is while "data" becomes
                    // "data.zip". The body is saved without checking it is really a zip.
                    filePath = Path.Combine(_tempFolderPath, (fileName.ToLowerInvariant().EndsWith(".zip") ? fileName : fileName + ".zip"));
                } catch (Exception ex) { 
                    return Request.CreateErrorResponse(HttpStatusCode.NotImplemented, ex);
                }

                // Create a stream for the file
                using (Stream inputStream = Request.Content.ReadAsStreamAsync().Result)
                {
                    {
                        int totalReadBytes = 0;

                        // FileMode.Create overwrites an existing file with the same name, so
                        // re-uploading a name replaces the earlier file.
                        using (Stream entryStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            int readBytes = 0;
                            byte[] buffer = new byte[2096];

                            while ((readBytes = inputStream.Read(buffer, 0, 2096)) > 0)
                            {
                                totalReadBytes = totalReadBytes + readBytes;
                                entryStream.Write(buffer, 0, readBytes);
                            }

                            entryStream.Flush();
                            entryStream.Close();
                        }

                        // An empty body leaves a zero-length file, which is deleted before the
                        // exception turns into a 400.
                        if (totalReadBytes == 0)
                        {
                            File.Delete(filePath);
                            throw new Exception("No file attached to request");
                        }
                    }
                }

                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, ex);
            }
        }

        [HttpGet]
        [JWTAuthenticationFilter]
        [Route("api/v{version:apiVersion}/questionnaires/getquestionnairesById")]
        public object GetQuestionnairesById(int id)
        {
            try
            {
                JWTAuthenticationIdentity identity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                CompanyManager companyMng = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                QuestionnaireManager questionnaireMng = new QuestionnaireManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                var personCompanies = companyMng.GetPersonCompanies(identity.UserId);
                // Same flow as GetAvailableQuestionnaires, but headers are filtered by the given
                // id. A non-matching id yields an empty list, not an error.
                var Questionnaires = companyMng.GetAvailableQuestionnairesHeadersById(identity.UserId, personCompanies[0].company_id, id);
                List<FullQuestionnaireDTO> returnValues = new List<FullQuestionnaireDTO>();
                var relatedTeams = CompanyManager.GetStoresByPersonID(personCompanies[0].company_id, identity.UserId);
                foreach (var item in Questionnaires)
                {
                    var response = questionnaireMng.GetAvailableQuestionnaireMobileData(item.questionnaire_id, personCompanies[0].company_id);
                    response.RelatedTeamsIDs = relatedTeams.Select(t => t.store_id).ToList();
                    returnValues.Add(response);
                }

                return returnValues;
            }
            catch (Exception ex)
            {
                string ms = "ERROR: ";
                ms += ex.Message;
                if (ex.InnerException != null)
                {
                    ms += ex.InnerException.Message;
                }
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, ms));
            }
        }

    }
}
