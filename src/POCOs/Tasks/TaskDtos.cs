/*
 * Carries tasks between server and clients. taskdetailDTOMobile gives one task in full, with its
 * sub-tasks nested in Subtask. pagingDto requests a page, and TaskByPagiDTO returns it as
 * testDtoAlldata rows. The filter classes narrow lists. The remaining small classes each carry one
 * action on a task: reporting that it can or cannot be done, a quick response, feedback files,
 * creation or assignment.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    public class taskdetailDTOMobile
    {
        public int status { get; set; }
        public string status_name { get; set; }
        public int assignment_type { get; set; }
        public bool assigned_to_me { get; set; }
        public string required_file_type { get; set; }
        /// <summary>
        /// code, task_id and task_action_id are long here, while testDtoAlldata and Task hold the
        /// same ids as int.
        /// </summary>
        public long code { get; set; }
        public long task_id { get; set; }
        public long task_action_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string description2 { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? due_date { get; set; }
        public int create_user { get; set; }
        public int user_id { get; set; }
        public int store_id { get; set; }
        public string Action { get; set; }
        public bool dropbox_taken { get; set; }
        public int completion_type { get; set; }
        public string quick_responce { get; set; }
        public int? questionnaire_id { get; set; }
        public bool permission { get; set; }
        /// <summary>
        /// priority and department are text here, whereas Task stores both as numbers.
        /// </summary>
        public string priority { get; set; }
        public string department { get; set; }
        /// <summary>
        /// Lists feedback by id and name only; the bytes are fetched separately through the
        /// feedback id.
        /// </summary>
        public List<FileDownload> feedback_files { get; set; }
        public List<TaskActionSupportMaterialView> files { get; set; }
        /// <summary>
        /// Sub-tasks use this same type, so the nesting could in principle go deeper than one
        /// level.
        /// </summary>
        public List<taskdetailDTOMobile> Subtask { get; set; }
    }

    /// <summary>
    /// Names a feedback file without carrying its bytes.
    /// </summary>
    public class FileDownload
    {
        public int feedback_id { get; set; }
        public string file_name { get; set; }
    }

    public class StatusDTO
    {
        public int status { get; set; }
    }

    public class DepartmentDto
    {
        public int department_id { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// A page request: page_no and page_size select the page, date and store_id narrow it, and
    /// status and basestatus are passed as text.
    /// </summary>
    public class pagingDto
    {
        public int page_size { get; set; }
        public int page_no { get; set; }
        public string date { get; set; }
        public int store_id { get; set; }
        public string status { get; set; }
        public string basestatus { get; set; }
    }

    /// <summary>
    /// One page of task rows, plus whether the caller has permission, the sync time and a count.
    /// </summary>
    public class TaskByPagiDTO
    {
        public List<testDtoAlldata> data { get; set; }
        public bool permission { get; set; }
        public DateTime syncDate { get; set; }
        public int count { get; set; }
    }

    public class testDtoAlldata
    {
        public int task_id { get; set; }
        public int code { get; set; }
        public string title { get; set; }
        public int completion_type { get; set; }
        public string quick_response { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? due_date { get; set; }
        public int create_user { get; set; }
        public int user_id { get; set; }
        public int assignment_type { get; set; }
        public int task_action_id { get; set; }
        public int status { get; set; }
        /// <summary>
        /// status_id is text and separate from the numeric status above it.
        /// </summary>
        public string status_id { get; set; }
        public int priority { get; set; }
        public bool dropbox_taken { get; set; }
    }

    /// <summary>Task list filters; a date is "yyyy-MM-dd", 0 means any.</summary>
    public class MyTasksFilters
    {
        public string filter_date_from { get; set; }
        public string filter_date_to { get; set; }
        public int filter_priority { get; set; }
        public int filter_department { get; set; }
        public int filter_category { get; set; }
    }

    /// <summary>
    /// Adds filter_assign_by_me to the filters MyTasksFilters already has.
    /// </summary>
    public class TeamTasksFilters : MyTasksFilters
    {
        public int filter_assign_by_me { get; set; }
    }

    /// <summary>
    /// Carries the same store and task as TaskcanbedoneDTO, plus comments.
    /// </summary>
    public class TaskcannotbedoneDTO : TaskcanbedoneDTO
    {
        public string comments { get; set; }
    }

    public class TaskcanbedoneDTO
    {
        public int Storeid { get; set; }
        public int task_id { get; set; }
    }

    /// <summary>
    /// A quick response given to one task.
    /// </summary>
    public class CompanyTaskUserResponse
    {
        public int task_id { get; set; }
        public string quick_response { get; set; }
    }

    /// <summary>
    /// A task's feedback files as TaskFeedback rows, which can carry the bytes in file_data.
    /// </summary>
    public class CompanyTaskfeedbackImageListViewmodel
    {
        public int task_id { get; set; }
        public List<TaskFeedback> Files { get; set; }
    }

    /// <summary>
    /// Sent to create a task. parent_task_id is null for a task with no parent. Materials carry the
    /// file bytes to store, and chosen_assignees lists person ids.
    /// </summary>
    public class TaskCreateDTO
    {
        public int store_id { get; set; }
        public int? parent_task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int assignment_type { get; set; }
        public int priority { get; set; }
        public int? estimated_time { get; set; }
        public DateTime? deadline { get; set; }
        public List<TaskPendingMaterial> Materials { get; set; }
        public List<int> chosen_assignees { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// Assigns an existing task: assignment_type, chosen_assignees, working_today and
    /// assigned_to_me together describe who receives it.
    /// </summary>
    public class TaskAssigniDTO
    {
        public int task_id { get; set; }
        public int store_id { get; set; }
        public int assignment_type { get; set; }
        public List<int> chosen_assignees { get; set; }
        public bool working_today { get; set; }
        public bool assigned_to_me { get; set; }
        public string State { get; set; }
    }
}
