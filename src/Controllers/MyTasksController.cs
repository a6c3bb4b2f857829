/*
 * Serves the mobile task endpoints on versioned routes. They cover one task with its subtasks and
 * files, paged task lists, state changes, feedback file upload and download, task creation and
 * reassignment, task-list libraries and templates, comments and team views. Almost every action
 * starts the same way: it takes the JWT identity from the thread principal, asks CompanyManager
 * for that user's companies and uses the first entry's company id to scope the service calls. The
 * service fields are built from configuration when the controller is constructed and are shared by
 * all actions in that instance. The first five actions turn exceptions into an HTTP 500 that
 * carries the error text, while most later actions log through ErrorHandler and return false or a
 * bare error response.
 */
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Web.Http;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.MyTaskList;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyTaskList;
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Net.Http.Formatting;
using System.IO;

namespace SELMELIN.Api.Controllers
{
    /// <summary>
    /// The {version:apiVersion} segment in every route below is matched against the version
    /// declared by this attribute, so all actions share that one version.
    /// </summary>
    [ApiVersion("1.0")]
    public class MyTasksController : ApiController
    {

        public SELMELIN.Data.Services.FilesService fileService { get; set; }
        /// <summary>
        /// Built from the OWIN-scoped database context while the controller is being constructed,
        /// so HttpContext.Current must already be available at that point. The paged list and the
        /// team-task actions use it to look up the caller's stores.
        /// </summary>
        PersonManager personMng = new PersonManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
        /// <summary>
        /// Each service field below gets the same pair of connection strings from configuration,
        /// the services database and the files database, each with its provider name. If either
        /// entry is missing, the indexer yields null and ToString throws while the controller is
        /// built, before any action runs.
        /// </summary>
        SELMELIN.Data.Services.MyTasksActionService taskActionService = new SELMELIN.Data.Services.MyTasksActionService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        SELMELIN.Data.Services.MyTasksService tasksService = new SELMELIN.Data.Services.MyTasksService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        SELMELIN.Data.AuthorizationManager authManager = new SELMELIN.Data.AuthorizationManager(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        SELMELIN.Data.Services.MyTaskList.MytasklistService mytasklistservices = new SELMELIN.Data.Services.MyTaskList.MytasklistService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        SELMELIN.Data.Services.MyTaskList.TasklistTemplateService mytasklisttemplateservices = new SELMELIN.Data.Services.MyTaskList.TasklistTemplateService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        SELMELIN.Data.Services.MyTaskList.CompanyTaskListServices companytasklistServives = new SELMELIN.Data.Services.MyTaskList.CompanyTaskListServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        /// <summary>
        /// Default store id read from app settings. CannotBeDone, CanBeDone, CreateTaskByUser,
        /// ReassignMyTask and CreateSubTaskByUser use it when the request carries store id 0. The
        /// comment actions parse it on every call. A missing setting makes ToString throw at
        /// construction, and a non-numeric value makes Convert.ToInt32 throw inside those actions'
        /// try blocks.
        /// </summary>
        string storeidkey = ConfigurationManager.AppSettings["StoreidSetting"].ToString();
        /// <summary>
        /// Connected only to the files database. GetFile reads image streams through it by numeric
        /// id.
        /// </summary>
        SELMELIN.Data.Services.FilesService filesService = new SELMELIN.Data.Services.FilesService(ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");

        /// <summary>
        /// Builds one flat detail object for a task. It loads the full view for the caller's first
        /// company, copies the scalar fields and derives display labels for action, priority and
        /// status. It then attaches the feedback and client file lists and the department name,
        /// and, when the task has children, one reduced entry per child in Subtask. Any exception
        /// becomes a 500 whose body is "ERROR: " followed by the exception message and, if there is
        /// one, the inner message.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/taskdetail")]
        public object GetTaskdetails(int id)
        {
            try
            {
                List<taskdetailDTOMobile> subtask = new List<taskdetailDTOMobile>();

                taskdetailDTOMobile data = new taskdetailDTOMobile();
                // The JWT filter is expected to have set a JWTAuthenticationIdentity as the thread
                // principal's identity. An identity of any other type makes the as-cast yield
                // null, so the UserId read on the next line throws and the catch turns it into a
                // 500.
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                // Only the first company in the returned list scopes the lookups that follow. An
                // empty list makes person[0] throw, and the request ends in the same 500 response.
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                // The service gets the task id, the company and the user. The result holds the
                // parent task in TaskViewDTO and its children in ListTaskViewDTO, which the loop
                // further down reads.
                TaskViewFullDTO datatask = tasksService.GetTaskViewFullDTOByTaskIDApi(id, person[0].company_id, authenticationIdentity.UserId);
                data.status = datatask.TaskViewDTO.status;
                data.assignment_type = datatask.TaskViewDTO.assignment_type;
                data.required_file_type = datatask.TaskViewDTO.required_file_type;
                // code and task_id both carry the task id converted to long, so the client
                // receives the same number in two fields.
                data.code = Convert.ToInt64(datatask.TaskViewDTO.task_id);
                data.task_id = Convert.ToInt64(datatask.TaskViewDTO.task_id);
                // A task without an action header yields 0 here. That same 0 selects the branches
                // below that use the task's own id and title for the label and its own id for the
                // file lookup.
                data.task_action_id = Convert.ToInt64(datatask.TaskViewDTO.task_action_header_id);
                data.title = datatask.TaskViewDTO.title;
                data.description2 = datatask.TaskViewDTO.task_action_description;
                data.description = datatask.TaskViewDTO.description;
                data.start_date = datatask.TaskViewDTO.start_date;
                data.create_user = datatask.TaskViewDTO.create_user;
                // user_id is the caller from the token, not a value read from the task.
                data.user_id = authenticationIdentity.UserId;
                data.due_date = datatask.TaskViewDTO.deadline;
                data.store_id = datatask.TaskViewDTO.store_id;

                // The Action label is "000" followed by an id, a space and a name. With header id
                // 0, task id 45 and title Clean the result is "00045 Clean". With header id 12 and
                // action name Restock it is "00012 Restock". The prefix is plain concatenation
                // rather than padding, so id 1234 gives "0001234".
                if (datatask.TaskViewDTO.task_action_header_id == 0)
                {
                    data.Action = "000" + datatask.TaskViewDTO.task_id + " " + datatask.TaskViewDTO.title;
                }
                else
                {
                    data.Action = "000" + datatask.TaskViewDTO.task_action_header_id + " " + datatask.TaskViewDTO.task_action_name;
                }

                data.dropbox_taken = datatask.TaskViewDTO.dropbox_taken;
                data.completion_type = datatask.TaskViewDTO.completion_type;
                data.quick_responce = datatask.TaskViewDTO.quick_response;
                data.questionnaire_id = datatask.TaskViewDTO.questionnaire_id;
                // Edit permission on the MyTasks module is sent with the detail. The same call
                // with the same arguments fills the permission of the paged list and is the whole
                // result of the Taskpermission endpoint.
                data.permission = authManager.UserHasPermissionByApi(ModulePermission.MyTasks, PermissionType.Edit, authenticationIdentity.UserId, -1, -1, true, true);


                // Priority codes map to fixed labels: 20 gives Normal, 30 High, 40 Critical and 50
                // ShowStopper. Any other value, for example 0 or 10, gives Invalid.
                if (datatask.TaskViewDTO.priority == 20)
                {
                    data.priority = "Normal";
                }
                else if (datatask.TaskViewDTO.priority == 30)
                {
                    data.priority = "High";
                }
                else if (datatask.TaskViewDTO.priority == 40)
                {
                    data.priority = "Critical";
                }
                else if (datatask.TaskViewDTO.priority == 50)
                {
                    data.priority = "ShowStopper";
                }
                else
                {
                    data.priority = "Invalid";
                }
                // Labels are written with spaces for display. A status outside these five leaves
                // status_name at the DTO's default value.
                if (datatask.TaskViewDTO.status == (int)TaskStatus.NotStarted)
                {
                    data.status_name = "Not Started";
                }
                else if (datatask.TaskViewDTO.status == (int)TaskStatus.Started)
                {
                    data.status_name = "Started";
                }
                else if (datatask.TaskViewDTO.status == (int)TaskStatus.Cancelled)
                {
                    data.status_name = "Cancelled";
                }
                else if (datatask.TaskViewDTO.status == (int)TaskStatus.NotDoable)
                {
                    data.status_name = "Not Doable";
                }
                else if (datatask.TaskViewDTO.status == (int)TaskStatus.Done)
                {
                    data.status_name = "Done";
                }

                //feedback download file name
                if (datatask.TaskViewDTO.FeedBacks != null)
                {
                    // Only each feedback's id and file name are sent, not its bytes; the client
                    // fetches contents through GetDownloadFile with feedback_id. A null FeedBacks
                    // collection leaves feedback_files unset rather than empty.
                    List<FileDownload> feedback_data = datatask.TaskViewDTO.FeedBacks.Select(t => new FileDownload
                    {
                        feedback_id = t.feedback_id,
                        file_name = t.file_name,

                    }).ToList();
                    data.feedback_files = feedback_data;
                }
                ///Client Files

                if (datatask.TaskViewDTO.task_action_header_id == 0)
                {
                    // Client files are looked up by task id for a task without an action header
                    // and by header id otherwise. Both lookups are scoped to the caller's company.
                    data.files = taskActionService.GetTaskfiledetails(Convert.ToInt64(datatask.TaskViewDTO.task_id), person[0].company_id);
                }
                else
                {
                    data.files = taskActionService.GetTaskfiledetailsbyHeaderid(Convert.ToInt64(datatask.TaskViewDTO.task_action_header_id), person[0].company_id);
                }

                ////get Department
                DepartmentDto Department = taskActionService.GetDepartment(datatask.TaskViewDTO.department, person[0].company_id);
                // A department that is not found for this company leaves data.department unset
                // instead of failing the request.
                if (Department != null)
                {
                    data.department = Department.description;
                }


                // The child list is built only when is_not_subtask is false. When it is true the
                // block is skipped and Subtask stays unset.
                if (datatask.is_not_subtask == false)
                {
                    // ListTaskViewDTO must be non-null whenever is_not_subtask is false, because a
                    // foreach over null throws and the request ends in a 500.
                    foreach (Task task in datatask.ListTaskViewDTO)
                    {
                        // Starts empty, so a child without feedback still sends an empty list. The
                        // child's FeedBacks is read through Count without a null check, so each
                        // child needs a non-null collection.
                        List<FileDownload> feedback_datachild = new List<FileDownload>();

                        //feedback download file name
                        if (task.FeedBacks.Count != 0)
                        {
                            feedback_datachild = task.FeedBacks.Select(t => new FileDownload
                            {
                                feedback_id = t.feedback_id,
                                file_name = t.file_name,

                            }).ToList();
                        }

                        // The label is written into the child's full_name_of_assignee and later
                        // copied to status_name, which changes the Task objects returned by the
                        // service. For a status outside these five, the field keeps whatever value
                        // it was loaded with, and that value reaches the client as status_name.
                        if (task.status == (int)TaskStatus.NotStarted)
                        {
                            task.full_name_of_assignee = "Not Started";
                        }
                        else if (task.status == (int)TaskStatus.Started)
                        {
                            task.full_name_of_assignee = "Started";
                        }

                        else if (task.status == (int)TaskStatus.Cancelled)
                        {
                            task.full_name_of_assignee = "Cancelled";
                        }
                        else if (task.status == (int)TaskStatus.NotDoable)
                        {
                            task.full_name_of_assignee = "Not Doable";
                        }
                        else if (task.status == (int)TaskStatus.Done)
                        {
                            task.full_name_of_assignee = "Done";
                        }
                        // Children carry fewer fields than the parent: no priority label, files,
                        // department or permission. Their Action label is built from the action
                        // header id and name in every case, so a child with header id 0 and action
                        // name Prep yields "0000 Prep".
                        subtask.Add(new taskdetailDTOMobile
                        {
                            status = task.status,
                            assignment_type = task.assignment_type,
                            assigned_to_me = task.assigned_to_me,
                            code = Convert.ToInt64(task.task_id),
                            task_id = Convert.ToInt64(task.task_id),
                            task_action_id = Convert.ToInt64(task.task_action_header_id),
                            title = task.title,
                            description = task.description,
                            description2 = task.task_action_description,
                            start_date = task.start_date,
                            due_date = task.deadline,
                            Action = "000" + task.task_action_header_id + " " + task.task_action_name,
                            dropbox_taken = task.dropbox_taken,
                            status_name = task.full_name_of_assignee,
                            feedback_files = feedback_datachild,
                            completion_type = task.completion_type,
                            quick_responce = task.quick_response,
                            questionnaire_id = task.questionnaire_id
                        });
                    }
                    // Assigned even when the loop added nothing, so a parent without children gets
                    // an empty list here.
                    data.Subtask = subtask;
                }

                return data;
            }
            catch (Exception ex)
            {
                // The outer and inner messages are joined without a separator. Outer "Failed" with
                // inner "timeout" gives "ERROR: Failedtimeout".
                string message = "ERROR: ";
                message += ex.Message;
                if (ex.InnerException != null)
                    message += ex.InnerException.Message;
                // Throwing HttpResponseException ends the action with this response, so the client
                // sees status 500 with the text as the body.
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, message));
            }
        }

        /// <summary>
        /// Applies a state change chosen by the numeric status argument: 10 calls StartTask, 6
        /// calls DoneTask and 11 calls StopTask. The status and label in the response are derived
        /// from the branch taken and the service's boolean, not read back from storage. Any other
        /// status value changes nothing and returns a bare false. Exceptions become a 500 with the
        /// error text.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/updatetaskstatus")]
        public object TaskstatusUpdate(int task_id, int status)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                if (status == 10)
                {
                    // The trailing false is passed to StartTask unchanged.
                    bool result = tasksService.StartTask(authenticationIdentity.UserId, person[0].company_id, task_id, false);
                    if (result)
                    {
                        return new { status = (int)TaskStatus.Started, status_name = "Started", success = result };
                    }
                    // A failed start is reported as Not Started, whatever state the task was in
                    // before the call.
                    return new { status = (int)TaskStatus.NotStarted, status_name = "Not Started", success = result };
                }
                else if (status == 6)
                {
                    // DoneTask also needs the caller's display name from the token, besides the
                    // ids.
                    bool results = tasksService.DoneTask(authenticationIdentity.UserId, person[0].company_id, authenticationIdentity.Name, task_id);
                    if (results)
                    {
                        return new { status = (int)TaskStatus.Done, status_name = "Done", success = results };
                    }
                    // A failed completion is also reported as Not Started. Status 6 with a false
                    // result therefore returns status NotStarted, label "Not Started" and success
                    // false.
                    return new { status = (int)TaskStatus.NotStarted, status_name = "Not Started", success = results };
                }
                else if (status == 11)
                {
                    bool result = tasksService.StopTask(authenticationIdentity.UserId, person[0].company_id, task_id);

                    // Stop reports Not Started whether or not the service succeeded; only success
                    // carries the outcome.
                    return new { status = (int)TaskStatus.NotStarted, status_name = "Not Started", success = result };
                }
                // Reached for any status other than 10, 6 or 11. The body is then false instead of
                // the status object.
                return false;
            }
            catch (Exception ex)
            {
                string message = "ERROR: ";
                message += ex.Message;
                if (ex.InnerException != null)
                    message += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, message));
            }
        }

        /// <summary>
        /// Restarts a task by calling StartTask and then reading the stored status. The numeric
        /// status in the response is therefore the stored value after the attempt. A task_id of 0
        /// skips all work and returns false.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/restarttask")]
        public object TaskRestart(int task_id)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                if (task_id != 0)
                {

                    bool start_task = tasksService.StartTask(authenticationIdentity.UserId, person[0].company_id, task_id, false);
                    StatusDTO status = taskActionService.GetstatusByid(task_id, person[0].company_id);
                    // The cast accepts any integer. For a value without a TaskStatus member,
                    // ToString gives the digits, so a stored 99 would be named "99". A null
                    // StatusDTO throws on status.status and ends in the 500 branch.
                    var enumStatus = (TaskStatus)status.status;
                    string enumstatus_name = enumStatus.ToString();
                    if (start_task)
                    {
                        // On success the label is fixed to Started, while status carries the value
                        // that was read back.
                        return new { status = status.status, status_name = "Started", success = start_task };
                    }
                    // On failure the label is the enum member name, which has no spaces, for
                    // example NotStarted rather than "Not Started".
                    return new { status = status.status, status_name = enumstatus_name, success = start_task };
                }

                return false;
            }
            catch (Exception ex)
            {
                string message = "ERROR: ";
                message += ex.Message;
                if (ex.InnerException != null)
                    message += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, message));
            }
        }

        /// <summary>
        /// Lets the caller take the task with the given id. ApiTakeTask receives the user, the
        /// first company and the task id, and its result goes back to the client unchanged.
        /// exception_returned is passed as true. Exceptions that still reach this method become a
        /// 500 with the error text.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Taskassign")]
        public object Taskassign(int id)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool exception_returned = true;
                return tasksService.ApiTakeTask(authenticationIdentity.UserId, person[0].company_id, id, exception_returned);
            }
            catch (Exception ex)
            {
                string message = "ERROR: ";
                message += ex.Message;
                if (ex.InnerException != null)
                    message += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, message));
            }
        }

        /// <summary>
        /// Returns one page of the caller's tasks as flat rows, chosen by two request strings. A
        /// non-empty status picks one of the done views; otherwise basestatus picks all, to-do or
        /// started tasks. The store scope is either the single requested store or all of the
        /// caller's stores. For all_tasks, a page of done tasks and a page of active tasks are
        /// fetched and merged with the done rows first. count is the number of rows in this
        /// response, not a total over all pages.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/alltask")]
        public object GetAllMyTaskdata(SELMELIN.POCOs.Tasks.pagingDto pgdata)
        {
            try
            {
                // Page numbers start at 1. With page_size 20, page_no 3 gives offset 40 and
                // page_no 1 gives 0. A page_no of 0 gives -20, which is passed to the service as
                // is.
                int offset = pgdata.page_size * (pgdata.page_no - 1);

                SELMELIN.POCOs.Tasks.TaskByPagiDTO datavalue = new POCOs.Tasks.TaskByPagiDTO();

                MyTasksFilters myTasksFilters = new MyTasksFilters();
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                // Defaults for the active-task queries: order by deadline ascending, status range
                // from NotStarted to Started, and completion type 60. The done queries below
                // replace the range and pass completion type 0.
                string order_by = "deadline";
                int from_status_id = (int)TaskStatus.NotStarted;
                int to_status_id = (int)TaskStatus.Started;
                string direction = "ASC";
                int completion_type = 60;
                // Only the date from the request becomes a filter. The service builds the base
                // WHERE fragment from it, and the done_in_time and done_over_due branches extend
                // that fragment.
                myTasksFilters.filter_date_from = pgdata.date;
                string query_where = tasksService.ConstructWhereForTaskFiltres(myTasksFilters);
                List<int> store_ids = new List<int>();
                List<POCOs.Company.CompanyStore> Stores = personMng.getWholeStores(authenticationIdentity.UserId, person[0].company_id);

                List<Task> alltasks;
                List<Task> donetasks = new List<Task>();
                // A non-zero store_id narrows the query to that one store. Otherwise all stores
                // from PersonManager are used. If that call returns null, the list stays empty and
                // is passed as an empty list.
                if (pgdata.store_id != 0)
                {
                    store_ids = new List<int> { pgdata.store_id };
                }
                else if (Stores != null)
                {
                    store_ids = Stores.Select(s => s.store_id).ToList();
                }

                // A null status is not equal to the empty string, so it takes the second branch
                // and ends in that branch's default query.
                if (pgdata.status == "")
                {
                    if (pgdata.basestatus == "all_tasks")
                    {
                        // Both queries use the same page_size and offset, so an all_tasks response
                        // can hold up to twice page_size rows.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, from_status_id, to_status_id, order_by, direction, store_ids, query_where, completion_type, pgdata.page_size, offset);
                        ///get all done task
                        donetasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, (int)TaskStatus.Done, 80, order_by, direction, store_ids, query_where, 0, pgdata.page_size, offset);
                    }
                    else if (pgdata.basestatus == "to_do")
                    {
                        // The upper status bound here is 0 instead of to_status_id. In the to_do
                        // case, rows that come back as Started or NotDoable are also removed after
                        // mapping.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, from_status_id, 0, order_by, direction, store_ids, query_where, completion_type, pgdata.page_size, offset);
                    }
                    else if (pgdata.basestatus == "started")
                    {
                        // The lower bound is Started instead of NotStarted. The other arguments
                        // match the default active query.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, (int)TaskStatus.Started, to_status_id, order_by, direction, store_ids, query_where, completion_type, pgdata.page_size, offset);
                    }
                    else
                    {
                        // An unrecognised basestatus gets the same active query as all_tasks,
                        // without the done half.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, from_status_id, to_status_id, order_by, direction, store_ids, query_where, completion_type, pgdata.page_size, offset);
                    }
                }
                else
                {
                    if (pgdata.status == "done_tasks")
                    {
                        // The done views query from Done to 80 with completion type 0, the same
                        // arguments as the done half of all_tasks.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, (int)TaskStatus.Done, 80, order_by, direction, store_ids, query_where, 0, pgdata.page_size, offset);
                    }
                    else if (pgdata.status == "done_in_time")
                    {
                       // Adds a fixed comparison to the WHERE fragment, keeping done tasks whose
                       // due date is on or after their done date. The leading and trailing spaces
                       // keep it apart from the text the service built around it.
                       query_where = query_where + " and due_date >= done_date ";
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, (int)TaskStatus.Done, 80, order_by, direction, store_ids, query_where, 0, pgdata.page_size, offset);
                    }
                    else if (pgdata.status == "done_over_due")
                    {
                        // A due date strictly earlier than the done date selects tasks finished
                        // after their due date.
                        query_where = query_where + " and due_date < done_date ";
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, (int)TaskStatus.Done, 80, order_by, direction, store_ids, query_where, 0, pgdata.page_size, offset);
                    }
                    else
                    {
                        // Any other status string gets the default active query.
                        alltasks = tasksService.GetAllTasksByStatus(authenticationIdentity.UserId, person[0].company_id, from_status_id, to_status_id, order_by, direction, store_ids, query_where, completion_type, pgdata.page_size, offset);
                    }
                }

                // Maps the main query's rows to the client shape and keeps priority. code repeats
                // task_id, and user_id is the caller, not a value taken from the task.
                List<testDtoAlldata> alltask = alltasks.Select(t => new POCOs.Tasks.testDtoAlldata
                {
                    task_id = t.task_id,
                    title = t.title,
                    completion_type = t.completion_type,
                    quick_response = t.quick_response,
                    start_date = t.start_date,
                    create_user = t.create_user,
                    user_id = authenticationIdentity.UserId,
                    due_date = t.deadline,
                    assignment_type = t.assignment_type,
                    task_action_id = t.task_action_header_id,
                    status = t.status,
                    code = t.task_id,
                    priority = t.priority,

                    dropbox_taken = t.dropbox_taken,
                }).ToList();


                //if done task have data here 
                List<testDtoAlldata> alltaskdone = new List<testDtoAlldata>();
                // Done rows are added to the response list first, so in an all_tasks response they
                // come before the active rows. Their priority keeps the DTO default because it is
                // not copied, and their status_id is not set, because the labelling loop below
                // only runs over the main query's rows.
                if (donetasks.Count != 0)
                {
                    foreach (Task t in donetasks)
                    {
                            alltaskdone.Add(new POCOs.Tasks.testDtoAlldata
                            {
                                task_id = t.task_id,
                                title = t.title,
                                completion_type = t.completion_type,
                                quick_response = t.quick_response,
                                start_date = t.start_date,
                                create_user = t.create_user,
                                user_id = authenticationIdentity.UserId,
                                due_date = t.deadline,
                                assignment_type = t.assignment_type,
                                task_action_id = t.task_action_header_id,
                                status = t.status,
                                code = t.task_id,
                                dropbox_taken = t.dropbox_taken

                            });

                    }
                }

                // Labels only the main query's rows. A Cancelled row gets no label here and keeps
                // status_id unset.
                foreach (testDtoAlldata t in alltask)
                {
                    if (t.status == (int)TaskStatus.Started)
                    {
                        t.status_id = "Started";
                    }
                    else if (t.status == (int)TaskStatus.Done)
                    {
                        t.status_id = "Done";
                    }
                    else if (t.status == (int)TaskStatus.NotStarted)
                    {
                        t.status_id = "Not Started";
                    }
                    else if (t.status == (int)TaskStatus.NotDoable)
                    {
                        t.status_id = "Not Doable";
                    }
                    
                    // A row is copied into the response unless basestatus is to_do and the row is
                    // NotDoable or Started. This filter runs after paging, so a to_do page can
                    // hold fewer than page_size rows: 20 fetched rows with 3 Started among them
                    // give 17.
                    if (!(pgdata.basestatus == "to_do" && t.status == (int)TaskStatus.NotDoable) && !(pgdata.basestatus == "to_do" && t.status == (int)TaskStatus.Started))
                    {
                    // Each field is copied into a new object rather than adding t itself. The
                    // result list keeps the done rows first, followed by the main rows in the
                    // order the service returned them.
                    alltaskdone.Add(new POCOs.Tasks.testDtoAlldata
                    {
                        task_id = t.task_id,
                        title = t.title,
                        start_date = t.start_date,
                        create_user = t.create_user,
                        user_id = authenticationIdentity.UserId,
                        due_date = t.due_date,
                        assignment_type = t.assignment_type,
                        task_action_id = t.task_action_id,
                        status = t.status,
                        status_id = t.status_id,
                        completion_type = t.completion_type,
                        quick_response = t.quick_response,
                        priority = t.priority,
                        code = t.code,
                        dropbox_taken = t.dropbox_taken
        });
                    }
                }

                datavalue.data = alltaskdone;
                // The permission is checked for the caller on each page request.
                datavalue.permission = authManager.UserHasPermissionByApi(ModulePermission.MyTasks, PermissionType.Edit, authenticationIdentity.UserId, -1, -1, true, true);
                // syncDate is taken from the server's local clock.
                datavalue.syncDate = DateTime.Now;

                datavalue.count = alltaskdone.Count();
                return datavalue;
            }
            catch (Exception ex)
            {
                string message = "ERROR: ";
                message += ex.Message;
                if (ex.InnerException != null)
                    message += ex.InnerException.Message;
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.InternalServerError, message));
            }
        }

        /// <summary>
        /// Marks a task as not doable, with the caller's comments. A store id of 0 is replaced by
        /// the configured default before the service call. Success is reported as NotDoable and
        /// failure as Not Started, without reading the stored status. An exception is logged with
        /// the task id, and the response body is false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Taskcannotbedone")]

        public object CannotBeDone(TaskcannotbedoneDTO datadto)
        {
            try
            {

                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool exception_returned = true;
                if (datadto.Storeid == 0)
                {
                    datadto.Storeid = Convert.ToInt32(storeidkey);
                }
                // exception_returned is passed to the service as true.
                bool result = tasksService.CannotBeDoneByApi(authenticationIdentity.UserId, person[0].company_id, datadto.Storeid, datadto.task_id, datadto.comments, exception_returned);
                if (result)
                {
                    return new { status = (int)TaskStatus.NotDoable, status_name = "Not Doable", success = result };
                }
                return new { status = (int)TaskStatus.NotStarted, status_name = "Not Started", success = result };
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CannotBeDone", "Task ID: " + datadto.task_id);

                return false;
            }
        }

        /// <summary>
        /// Saves a quick response to the task and then reads the task's stored status. Labels cover
        /// Started, Done, Not Started and Not Doable; any other status gets an empty label.
        /// Exceptions are logged with the task id and give false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/RespondToTask")]
        public object RespondTomyTask(CompanyTaskUserResponse data)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool result = tasksService.UpdateQuickResponsebyApi(data, authenticationIdentity.UserId, person[0].company_id);
                // Read after the update, so the reported status includes any change the update
                // made. A null result throws on status.status and ends in the logging branch.
                StatusDTO status = taskActionService.GetstatusByid(data.task_id, person[0].company_id);
                string status_name = "";
                if (status.status == (int)TaskStatus.Started)
                {
                    status_name = "Started";
                }
                else if (status.status == (int)TaskStatus.Done)
                {
                    status_name = "Done";
                }
                else if (status.status == (int)TaskStatus.NotStarted)
                {
                    status_name = "Not Started";
                }
                else if (status.status == (int)TaskStatus.NotDoable)
                {
                    status_name = "Not Doable";
                }
                return new { status = status.status, status_name, success = result };
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksController:RespondTomyTask", "Task ID: " + data.task_id);
                return false;
            }
        }



        /// <summary>
        /// Stores feedback files for a task and returns the task's status afterwards. An empty
        /// Files list gets a 400 response. A null list throws on Count, is logged, and gets a 500
        /// response.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/UploadFile")]
        public object UploadFileTask(CompanyTaskfeedbackImageListViewmodel data)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                if(data.Files.Count > 0)
                {
                // The upload's boolean becomes success. The status is read separately, so a failed
                // upload still returns the task's current status.
                bool result = tasksService.UploadFeedBackByApi(data.task_id, data.Files, authenticationIdentity.UserId, person[0].company_id);
                StatusDTO status = taskActionService.GetstatusByid(data.task_id, person[0].company_id);
                string status_name = "";
                if (status.status == (int)TaskStatus.Started)
                {
                    status_name = "Started";
                }
                else if (status.status == (int)TaskStatus.Done)
                {
                    status_name = "Done";
                }
                else if (status.status == (int)TaskStatus.NotStarted)
                {
                    status_name = "Not Started";
                }
                else if (status.status == (int)TaskStatus.NotDoable)
                {
                    status_name = "Not Doable";
                }
                return new { status = status.status, status_name, success = result };
                }
                 // Reached only when Files is empty.
                 return Request.CreateResponse(HttpStatusCode.BadRequest); 

            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Store:MyTasksApiController:UploadFile", "Task ID: " + data.task_id);
                // After logging, the client gets a bare 500 response without the error text.
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Streams one feedback file as an attachment. The metadata is fetched scoped to the
        /// caller's company, then the bytes by record id alone, and the bytes are copied onto the
        /// metadata object before the response is built. Any failure is logged and answered with
        /// 404, including a missing record that leaves either lookup null.
        /// </summary>
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetDownloadFile")]
        [HttpGet]
        [JWTAuthenticationFilter]
        public object GetFeedback(int feedback_id)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                SELMELIN.POCOs.Tasks.TaskFeedback file_records = tasksService.GetTaskeFeedbackByRecordID(feedback_id, person[0].company_id);
        
                //with file binary data
                SELMELIN.POCOs.Tasks.TaskFeedback file_records_with_dt = tasksService.GetTaskFeedbackDataByRecordId(feedback_id);
                // A null result from either lookup throws here, which leads to the 404 branch.
                file_records.file_data = file_records_with_dt.file_data;

                // The whole file is held in memory. The MemoryStream wraps the byte array without
                // copying it, and a null array makes the constructor throw.
                var stream = new MemoryStream(file_records.file_data);
                var result = Request.CreateResponse(HttpStatusCode.OK);
                result.Content = new StreamContent(stream);
                // The attachment disposition carries the stored file name, and the content type is
                // generic binary whatever the file's extension.
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                result.Content.Headers.ContentDisposition.FileName = file_records.file_name;
                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                return result;
               
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Store:MyTasksApiController:GetFeedback", "Feedback ID: " + feedback_id);
                // Every failure maps to 404, so a database error and a missing record look the
                // same to the client.
                throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.NotFound));
            }
        } 
         
        /// <summary>
        /// Creates a task from the mobile payload. Request fields are copied onto a Task, and a
        /// store id of 0 is replaced by the configured default. A LoginInfo carries the company,
        /// user, store and name for the service, and any materials are registered before the task
        /// is created. A non-null result from CreateTasks means success; exceptions are logged with
        /// the CreateTask label and give false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/CreateTask")]
        public object CreateTaskByUser(POCOs.Tasks.TaskCreateDTO datadto)
        {
            try
            {
                // Insert Task Information
                // Get Files

                POCOs.Tasks.Task task = new POCOs.Tasks.Task();
                LoginInfo info = new LoginInfo();
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                if (datadto.store_id == 0)
                {
                    datadto.store_id = Convert.ToInt32(storeidkey);
                }
                task.store_id = datadto.store_id;
                task.assignment_type = datadto.assignment_type;
                task.deadline = datadto.deadline;
                task.description = datadto.description;
                task.estimated_time = datadto.estimated_time;
                task.priority = datadto.priority;
                task.title = datadto.title;
                task.company_id = person[0].company_id;
                task.create_user = authenticationIdentity.UserId;
                info.company = person[0].company_id;
                info.person_id = authenticationIdentity.UserId;
                info.store = datadto.store_id;
                info.name = authenticationIdentity.Name;
                if (datadto.Materials != null)
                {
                    // Pending materials are inserted before the task is created. The returned rows
                    // are reduced to state, file extension, file name and record id, and that list
                    // is what CreateTasks receives.
                    List<TaskActionSupportMaterialView> Materials = tasksService.insertNewPendingMaterialByApi(datadto.Materials).Select(t => new POCOs.TaskActionSupportMaterialView
                    {
                       State=t.State,
                       file_extension=t.file_extension,
                        file_name=t.file_name,
                        record_id=t.record_id
                    }).ToList();
                    task.Materials = Materials;
                }
                else
                {
                    // Without materials, an empty list is set rather than null.
                    task.Materials = new List<POCOs.TaskActionSupportMaterialView>();
                }

                // A fresh empty list, unlike CreateSubTaskByUser, which takes assignees from the
                // request. all_users and assigned_to_me are both set to true for every task
                // created here.
                task.chosen_assignees = new List<int>();
                task.all_users = true;
                task.assigned_to_me = true;
                task.State = datadto.State;
                POCOs.Tasks.Task taskpassed = tasksService.CreateTasks(task, info);
                
                if (taskpassed != null)
                {
                    return new { success = true };
                }

                return new { success = false };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CreateTask", "");
                return false;
            }
        }

        /// <summary>
        /// Calls CanBeDoneByApi for the task in the resolved store and then reads the stored
        /// status. On success the numeric status is reported as Started, while the label is the
        /// enum name of the status read back. On failure both come from that status. Exceptions are
        /// logged with the task id and give false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Taskcanbedone")]
        public object CanBeDone(TaskcanbedoneDTO datadto)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool exception_returned = true;
                if (datadto.Storeid == 0)
                {
                    datadto.Storeid = Convert.ToInt32(storeidkey);
                }
                bool result = tasksService.CanBeDoneByApi(authenticationIdentity.UserId, person[0].company_id, datadto.Storeid, datadto.task_id, exception_returned);
                StatusDTO status = taskActionService.GetstatusByid(datadto.task_id, person[0].company_id);
                var enumStatus = (TaskStatus)status.status;
                // Enum member names have no spaces, for example NotStarted, unlike the
                // hand-written labels in other actions. A value without a member gives its digits.
                string status_name = enumStatus.ToString();
                if (result)
                {
                    return new { status = (int)TaskStatus.Started, status_name, success = result };
                }
                return new { status = status.status, status_name, success = result };

            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CanBeDone", "Task ID: " + datadto.task_id);
                return false;
            }
        }

        /// <summary>
        /// Returns the caller's edit permission on the MyTasks module as a bare value. It is the
        /// same check that is sent with the task detail and with the paged list.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Taskpermission")]
        public object taskpermission()
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                return authManager.UserHasPermissionByApi(ModulePermission.MyTasks, PermissionType.Edit, authenticationIdentity.UserId, -1, -1, true, true);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:taskpermission", "Task ID: ");
                return false;
            }
        }

        /// <summary>
        /// Deletes a personal task for the caller in their first company and returns the service's
        /// boolean. Exceptions are logged and also give false, so a false body does not tell a
        /// refusal apart from an error.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/DeleteTask")]
        public object DeletemyTask(int task_id)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool deletetask = tasksService.DeletePersonalTask(task_id, authenticationIdentity.UserId, person[0].company_id);

                return deletetask;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:DeletemyTask", "Task ID: " + task_id);
                return false;
            }
        }

        /// <summary>
        /// Lists candidate assignees for a store, grouped by role. The company's reassignment roles
        /// are loaded first and passed to whichever lookup runs. type must equal "All" exactly,
        /// including case, to get the team-wide list; any other value, null included, gives the
        /// users working today in the store.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/userlist")]
        public object MyTaskPersionList(string type, int Storeid)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                listManager listMana = new listManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());
                List<POCOs.Generic_DropdownList> working_roles = listMana.SearchReassignmentRoles(person[0].company_id);
                POCOs.GenericOptgroupOption assignee_options;
                if (type == "All")
                {
                    assignee_options = listMana.AvailableAssigneesFromTeamGroupedByRoleforAPI(Storeid, person[0].company_id, working_roles, authenticationIdentity.UserId);
                }
                else
                {
                    assignee_options = listMana.TodayWorkingStoreUsersGroupedByRole(Storeid, person[0].company_id, working_roles, authenticationIdentity.UserId);
                }


                return assignee_options;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:DeletemyTask", "type: " + type);
                return false;
            }
        }


        /// <summary>
        /// Reassigns an existing task. A new Task gets only the fields that reassignment needs,
        /// with dropbox_taken cleared. assignment_type 10 goes through ReassignTaskWithNewUserByApi
        /// and 20 through ReassignTaskToEligibleAssignees; for any other type neither runs and the
        /// response is success false. Success means the service that ran returned a non-null value.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/reassignTask")]
        public object ReassignMyTask(POCOs.Tasks.TaskAssigniDTO datadto)
        {
            try
            {

                POCOs.Tasks.Task task = new POCOs.Tasks.Task();
                LoginInfo info = new LoginInfo();
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                if (datadto.store_id == 0)
                {
                    datadto.store_id = Convert.ToInt32(storeidkey);
                }
                task.store_id = datadto.store_id;
                info.company = person[0].company_id;
                info.person_id = authenticationIdentity.UserId;
                info.store = datadto.store_id;
                info.name = authenticationIdentity.Name;
                task.assignment_type = datadto.assignment_type;
                task.chosen_assignees = datadto.chosen_assignees;
                task.dropbox_taken = false;
                task.working_today = datadto.working_today;
                task.task_id = datadto.task_id;
                task.all_users = true;
                task.assigned_to_me = datadto.assigned_to_me;
                task.State = datadto.State;

                // At most one of these is filled, depending on the branch taken. Both start as
                // null so the checks below can tell which one succeeded.
                List<POCOs.Campaign.PersonImageThumb> taskpassed = null;
                POCOs.Tasks.TeamTaskGroupedDTO taskGrouped = null;
                if (task.assignment_type == 10)
                {
                    taskpassed = tasksService.ReassignTaskWithNewUserByApi(task, info);
                }
                else if (task.assignment_type == 20)
                {
                    taskGrouped = tasksService.ReassignTaskToEligibleAssignees(task, info);

                }
                if (taskpassed != null)
                {
                    return new { success = true };
                }
                if (taskGrouped != null)
                {
                    return new { success = true };
                }
                return new { success = false };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CreateTask", "");
                return false;
            }
        }


        /// <summary>
        /// Creates a subtask under parent_task_id. It follows CreateTaskByUser step for step,
        /// except that the parent id is set and the chosen assignees come from the request.
        /// chosen_assignees must be non-null, because Count is read directly; a null list throws,
        /// is logged, and gives false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/CreateSubTask")]
        public object CreateSubTaskByUser(POCOs.Tasks.TaskCreateDTO datadto)
        {
            try
            {
                // Insert Task Information
                // Get Files

                POCOs.Tasks.Task task = new POCOs.Tasks.Task();
                LoginInfo info = new LoginInfo();
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                if (datadto.store_id == 0)
                {
                    datadto.store_id = Convert.ToInt32(storeidkey);
                }
                task.store_id = datadto.store_id;
                task.assignment_type = datadto.assignment_type;
                task.deadline = datadto.deadline;
                task.description = datadto.description;
                task.estimated_time = datadto.estimated_time;
                task.priority = datadto.priority;
                task.title = datadto.title;
                task.company_id = person[0].company_id;
                task.create_user = authenticationIdentity.UserId;
                task.parent_task_id = datadto.parent_task_id;
                info.company = person[0].company_id;
                info.person_id = authenticationIdentity.UserId;
                info.store = datadto.store_id;
                info.name = authenticationIdentity.Name;
                if (datadto.Materials != null)
                {
                    List<TaskActionSupportMaterialView> Materials = tasksService.insertNewPendingMaterialByApi(datadto.Materials).Select(t => new POCOs.TaskActionSupportMaterialView
                    {
                        State = t.State,
                        file_extension = t.file_extension,
                        file_name = t.file_name,
                        record_id = t.record_id
                    }).ToList();
                    task.Materials = Materials;
                }
                else
                {
                    task.Materials = new List<POCOs.TaskActionSupportMaterialView>();
                }
                // An empty request list is replaced by a new list, while a non-empty one is passed
                // on as the same instance.
                if (datadto.chosen_assignees.Count == 0)
                {
                    task.chosen_assignees = new List<int>();
                }
                else
                {
                    task.chosen_assignees = datadto.chosen_assignees;
                }
                task.all_users = true;
                task.assigned_to_me = true;
                task.State = datadto.State;
                POCOs.Tasks.Task taskpassed = tasksService.CreateTasks(task, info);

                if (taskpassed != null)
                {
                    return new { success = true };
                }

                return new { success = false };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CreateTask", "");
                return false;
            }
        }


        /// <summary>
        /// Returns the task-list library for the caller's company. Identity and company are
        /// resolved before the try, so a failure there is not logged here and leaves the action
        /// unhandled. A failure inside the service call is logged with the company id and gives
        /// false.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/TasklistLibrary")]
        public object MytasklistLibrary()
        {
            JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
            try
            {
                return mytasklistservices.TasklistLibrary(person[0].company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:MytasklistLibrary", "Company: " + person[0].company_id);
                return false;
            }
        }

        /// <summary>
        /// Returns the details of library entry id for the caller's company. Identity is resolved
        /// outside the try, as in MytasklistLibrary.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/TasklistLibraryDetails")]
        public object MytasklistLibrarydetails(int id)
        {
            JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
            try
            {
                return mytasklistservices.TasklistLibraryDetails(person[0].company_id, id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:MytasklistLibrary", "Company: " + person[0].company_id);
                return false;
            }
        }

        /// <summary>
        /// Lists the templates in library Lib_id through TasklistTemplateService, scoped to the
        /// caller's company.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/TasktemplateList")]
        public object Mytasktemplate(int Lib_id)
        {
            JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
            try
            {
                return mytasklisttemplateservices.TasklistLibrary(person[0].company_id, Lib_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:MytasklistLibrary", "Company: " + person[0].company_id);
                return false;
            }
        }

        /// <summary>
        /// Returns one template's details by task_id through TasklistTemplateService, scoped to the
        /// caller's company.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Tasktemplatedetails")]
        public object Mytasktemplatedetails(int task_id)
        {
            JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
            try
            {
                return mytasklisttemplateservices.TaskTemplateDetails(person[0].company_id, task_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:MytasklistLibrary", "Company: " + person[0].company_id);
                return false;
            }
        }
        /// <summary>
        /// Saves a company task-list entry through Upsertcompanytasklist. The payload's end_date
        /// becomes the deadline and currentTaskStatusId becomes the status, while the company and
        /// creator come from the caller. A non-null result means success; exceptions are logged and
        /// give false.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/CreateCompanytasklist")]
        public object Createcompanytask(CompanyTsklistsDTO datadto)
        {
            try
            {
                POCOs.MyTaskList.CompanyTsklistsDetail task = new POCOs.MyTaskList.CompanyTsklistsDetail();
                LoginInfo info = new LoginInfo();
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                task.title = datadto.title;
                task.description = datadto.description;
                task.comments = datadto.comments;
                task.quality_value = datadto.quality_value;
                task.start_time = datadto.start_time;
                task.end_time = datadto.end_time;
                task.start_date = datadto.start_date;
                task.true_false = datadto.true_false;
                task.deadline = datadto.end_date;//date time
                task.company_id = person[0].company_id;
                task.create_user = authenticationIdentity.UserId;
                task.task_template_id = datadto.task_template_id;
                task.status = datadto.currentTaskStatusId;
                task.quality = datadto.quality;

                POCOs.MyTaskList.CompanyTsklistsDetail tasklistpassed = companytasklistServives.Upsertcompanytasklist(task, authenticationIdentity.UserId, person[0].company_id);
                if (tasklistpassed != null)
                {
                    return new { success = true };
                }
                return new { success = false };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CreateTask", "");
                return false;
            }
        }



        /// <summary>
        /// Deletes feedback file data for task_id in the caller's company. The message text is
        /// fixed and is sent whether success is true or false, so clients need to read success.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/Deletefile")]
        public object Deletefrdbackfile(int task_id)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                bool deleteFeedback = tasksService.deletefeedbackfile(task_id, person[0].company_id);

                return new { success = deleteFeedback, message = "file Deleted Successfully" };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:DeletemyTask", "Task ID: " + task_id);
                return false;
            }
        }


        /// <summary>
        /// Adds a comment to a task. The store id comes from the configured default, not from the
        /// request, and the caller's user name from the token goes to the service with the comment.
        /// The service's return value is sent back as Comment, next to a fixed message.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/AddComment")]
        public object AddComment(CommentsDto Comment)
        {
            try
            {
                int storeId = Convert.ToInt32(storeidkey);
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                var task = tasksService.InsertTaskToComment(Comment.task_id, Comment.comment, person[0].company_id, authenticationIdentity.UserId, storeId, authenticationIdentity.UserName, true);
                return new { Comment = task, message = "Comment Added Successfully" };

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:DeletemyTask", "Task ID: " + Comment.task_id);
                return false;
            }
        }

        /// <summary>
        /// Request body for AddComment: the target task id and the comment text.
        /// </summary>
        public class CommentsDto
        {
           public int task_id { get; set; }
           public string comment { get; set; }
        }

        /// <summary>
        /// Deletes a comment by id for the caller in their first company. success carries the
        /// service's result and the message text is fixed.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/DeleteComment")]
        public object DeleteComment(int Comment_id)
        {
            try
            {
                int storeId = Convert.ToInt32(storeidkey);
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                var deleted = tasksService.DeleteTaskCommentbyApi(Comment_id, person[0].company_id, authenticationIdentity.UserId);
                return new { success = deleted, message = "Comment Delete Successfully" };
                
                }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:DeleteComment", "Comment_id: " + Comment_id);
                return false;
            }
        }

        /// <summary>
        /// Returns GetTaskInfoDetails for Task_id with the flag set to true. The lookup receives
        /// only the task id and the flag, without the company.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/CommentsList")]
        public object MyTaskCommentsList(int Task_id)
        {
            try
            {
                int storeId = Convert.ToInt32(storeidkey);
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                var task = tasksService.GetTaskInfoDetails(Task_id, true);
                return task;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:CommentsList", "Task_id: " + Task_id);
                return false;
            }
        }

        /// <summary>
        /// Runs the active-task query with a filter object taken whole from the request body.
        /// Unlike the paged list, the user id comes from the company record's person_id, and the
        /// page is fixed at 20 rows with offset 0, so only the first page can be reached. The
        /// service's list is returned unchanged.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetTasksByFilter")]
        public object GetTasksByFilter(POCOs.Tasks.MyTasksFilters myTasksFilters)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                string order_by = "deadline";
                int from_status_id = (int)TaskStatus.NotStarted;
                int to_status_id = (int)TaskStatus.Started;
                string direction = "ASC";
                int offset = 0;
                int completion_type = 60;
                string query_where = tasksService.ConstructWhereForTaskFiltres(myTasksFilters);

                List<int> store_ids = new List<int>();
                // If PersonManager returns null, store_ids stays an empty list, as in the paged
                // list.
                List<POCOs.Company.CompanyStore> Stores = personMng.getWholeStores(person[0].person_id, person[0].company_id);
                if (Stores != null)
                {

                    store_ids = Stores.Select(s => s.store_id).ToList();
                }

                var alltask_value = tasksService.GetAllTasksByStatus(person[0].person_id, person[0].company_id, from_status_id, to_status_id, order_by, direction, store_ids, query_where, completion_type , 20, offset);
                return alltask_value;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:taskpermission", "Task ID: ");
                return false;
            }
        }



        /// <summary>
        /// Streams an image from the files database by id. fileid is parsed with Convert.ToInt32: a
        /// null value becomes 0 and a non-numeric value throws, which gives a 500. A null stream
        /// gives 404, and the content type is set to image/jpg for every file served.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetFile")]
        public HttpResponseMessage GetFile(string fileid)
        {
            try
            {
                HttpResponseMessage result = new HttpResponseMessage();
                var stream = filesService.GetImage(Convert.ToInt32(fileid));

                if (stream != null)
                {
                    result.Content = new StreamContent(stream);
                    result.Content.Headers.ContentType = new MediaTypeHeaderValue("image/jpg");
                    // The length is read from the returned stream and sent as the Content-Length
                    // header.
                    result.Content.Headers.ContentLength = stream.Length;
                    return result;
                }
                return Request.CreateResponse(HttpStatusCode.NotFound);
            }
            catch(Exception ex)
            {
                string message = ex.Message;
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns the company's departments and task categories as two dropdown lists, wrapped in
        /// one filter-options object. Identity is resolved outside the try, as in the library
        /// actions.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetDepartmentandCategoriesList")]
        public object GetDepartmentandCategoriesList()
        {
            JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
            List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
            try
            {
                int companyid = person[0].company_id;
                var mgr = new listManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>());     
                List<SELMELIN.POCOs.Generic_DropdownList> Department_options = mgr.SearchCompanyDepartments(companyid);
                List<SELMELIN.POCOs.Generic_DropdownList> Category_options = mgr.SearchTaskCategories(companyid);

                SELMELIN.Data.Data_POCOS.MyTasks.MyTasksAreaFlightPlanVM FilterOptions = new SELMELIN.Data.Data_POCOS.MyTasks.MyTasksAreaFlightPlanVM
                {
                    CategoriesOptionsArray = Category_options,
                    DepartmentsOptionsArray = Department_options
                };
               
                return FilterOptions;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.API:MyTasksApiController:MytasklistLibrary", "Company: " + person[0].company_id);
                return false;
            }
        }

        /// <summary>
        /// Returns a page of team tasks grouped by role. The filters come from the POST body, while
        /// the status range, folder, sort order and offset come from the query string, and the page
        /// size is fixed at 20. Errors are logged and answered with an object whose Erro field
        /// holds InternalServerError.
        /// </summary>
        [HttpPost]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetTeamTasks")]
        public object GetTeamTasks(POCOs.Tasks.TeamTasksFilters teamTasksFilters)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);

                var parameters = Request.RequestUri.ParseQueryString();
                // Convert.ToInt32 turns a missing parameter, which reads as null, into 0, so an
                // absent statusFirst, statusSecond or currentFolder becomes 0. A missing orderBy
                // or direction stays null.
                int statusFirst = Convert.ToInt32(parameters["statusFirst"]);
                int statusSecond = Convert.ToInt32(parameters["statusSecond"]);
                int currentFolder = Convert.ToInt32(parameters["currentFolder"]);
                string orderBy = parameters["orderBy"];
                string direction = parameters["direction"];
                // With no query parameters at all the offset is 0. When some are present, a
                // missing skipNumber also converts to 0, so both paths give the same result.
                int offset = parameters.Count == 0 ? 0 : Convert.ToInt32(parameters["skipNumber"]);
                bool filter_assign_by_me = false;

               

                if (teamTasksFilters != null)
                {
                    // Only the value 1 turns on the assigned-by-me filter. A null body leaves it
                    // false.
                    filter_assign_by_me = teamTasksFilters.filter_assign_by_me == 1;
                }

                // The body may be null at this point. It is passed to the WHERE builder together
                // with the caller's user id.
                string query = tasksService.ConstructWhereForGroupedTeamTaskFiltres(teamTasksFilters, authenticationIdentity.UserId);
                // Starts as null rather than empty, so a null store list from PersonManager
                // reaches the service as null.
                List<int> store_ids = null;
                List<POCOs.Company.CompanyStore> Stores = personMng.getWholeStores(authenticationIdentity.UserId, person[0].company_id);
                if (Stores != null)
                {
                    store_ids = Stores.Select(s => s.store_id).ToList<int>();
                }

               // The service receives the caller, first company, both status bounds, folder, sort,
               // stores, WHERE fragment, a page size of 20, the offset and the assigned-by-me
               // flag, and its result is returned unchanged.
               return tasksService.GetAllGroupedByRoleTeamTasksByStatus(authenticationIdentity.UserId, person[0].company_id, statusFirst, statusSecond, currentFolder, orderBy, direction, store_ids, query, 20, offset, filter_assign_by_me);
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Store:MyTasksApiController:GetTeamTasksByStatus", string.Empty);
                 return new{ Erro = HttpStatusCode.InternalServerError };
            }
        }

        /// <summary>
        /// Returns the full team task view for taskID in storeID, scoped to the caller's first
        /// company and user. Any exception is logged and answered with a bare 500 response.
        /// </summary>
        [HttpGet]
        [JWTAuthenticationFilter]
        [System.Web.Http.Route("api/v{version:apiVersion}/MyTasks/GetTeamTaskViewFullDTOByTaskID")]
        public object GetTeamTaskViewFullDTOByTaskID(int taskID, int storeID)
        {
            try
            {
                JWTAuthenticationIdentity authenticationIdentity = Thread.CurrentPrincipal.Identity as JWTAuthenticationIdentity;
                List<CompanyPerson> person = new CompanyManager(HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>()).GetPersonCompanies(authenticationIdentity.UserId);
                return tasksService.GetTeamTaskViewFullDTOByTaskID(taskID, person[0].company_id, authenticationIdentity.UserId, storeID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Store:MyTasksApiController:GetTeamTaskViewFullDTOByTaskID", string.Empty);
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }
    }
}
