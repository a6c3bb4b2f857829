using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>A row of task (deadline is the column due_date) and what a job passes with it.</summary>
    public class Task
    {
        public int task_id { get; set; }
        public int company_id { get; set; }
        public int store_id { get; set; }
        public int? parent_task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public int priority { get; set; }
        public int assignment_type { get; set; }
        public int completion_type { get; set; }
        public string required_file_type { get; set; }
        public int task_action_header_id { get; set; }
        public string task_action_name { get; set; }
        public string task_action_description { get; set; }
        public int? department { get; set; }
        public int? category_id { get; set; }
        public int? questionnaire_id { get; set; }
        public string quick_response { get; set; }
        public int? estimated_time { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? deadline { get; set; }
        public int create_user { get; set; }
        public int? assigned_to { get; set; }
        public bool assigned_to_me { get; set; }
        public bool dropbox_taken { get; set; }
        public string comments { get; set; }
        public string full_name_of_assignee { get; set; }
        public List<TaskFeedback> FeedBacks { get; set; } = new List<TaskFeedback>();
        public List<TaskComment> task_comments { get; set; }
        public List<TaskActionSupportMaterialView> Materials { get; set; }
        public List<int> chosen_assignees { get; set; }
        public bool all_users { get; set; }
        public bool working_today { get; set; }
        public string State { get; set; }
    }

    /// <summary>A task with its sub-tasks; is_not_subtask is true when the task has none.</summary>
    public class TaskViewFullDTO
    {
        public Task TaskViewDTO { get; set; }
        public bool is_not_subtask { get; set; }
        public List<Task> ListTaskViewDTO { get; set; }
    }

    /// <summary>A feedback file of a task (task_feedback); file_data is read only on download.</summary>
    public class TaskFeedback
    {
        public int feedback_id { get; set; }
        public int task_id { get; set; }
        public string file_name { get; set; }
        public byte[] file_data { get; set; }
    }

    public class TaskComment
    {
        public int comment_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int store_id { get; set; }
        public string username { get; set; }
        public string comment { get; set; }
        public DateTime create_date { get; set; }
    }

    /// <summary>A file sent with a new task; record_id is its id in files once stored.</summary>
    public class TaskPendingMaterial : TaskActionSupportMaterialView
    {
        public byte[] file_data { get; set; }
    }

    /// <summary>Team tasks of one group (the assignee's role), or a task handed to eligible assignees.</summary>
    public class TeamTaskGroupedDTO
    {
        public string group_name { get; set; }
        public List<Task> tasks { get; set; } = new List<Task>();
    }
}
