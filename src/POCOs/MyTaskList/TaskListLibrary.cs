/*
 * Task templates are grouped into libraries. TaskTemplate.library_id points at the TaskListLibrary
 * a template belongs to, and template_count says how many templates that library holds.
 */
namespace SELMELIN.POCOs.MyTaskList
{
    /// <summary>A library of task templates (task_list_library).</summary>
    public class TaskListLibrary
    {
        public int library_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int template_count { get; set; }
    }

    public class TaskTemplate
    {
        public int task_template_id { get; set; }
        public int library_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int priority { get; set; }
        /// <summary>
        /// Nullable: a template may have no time estimate.
        /// </summary>
        public int? estimated_time { get; set; }
    }
}
