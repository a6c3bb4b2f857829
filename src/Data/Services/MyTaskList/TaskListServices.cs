/*
 * Three services over the task-template tables, all scoped by company. MytasklistService lists
 * libraries with their template counts, TasklistTemplateService lists or fetches templates within
 * a library, and CompanyTaskListServices creates company_tasklist entries that may be tied to a
 * template. Each lookup appends to a shared select prefix that already holds the company
 * condition, so every query stays within the caller's company. Single-item lookups return null
 * when the id does not exist in that company.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyTaskList;

namespace SELMELIN.Data.Services.MyTaskList
{
    /// <summary>The company's libraries of task templates.</summary>
    public class MytasklistService : ServiceBase
    {
        /// <summary>
        /// template_count is a correlated count per library, so a library without templates still
        /// appears, with 0. The prefix stops after the where clause, so callers append either "and
        /// …" or "order by …".
        /// </summary>
        private const string LibrarySelect = "select l.library_id, l.name, l.description, (select count(*) from task_template tt where tt.library_id = l.library_id) as template_count " +
            "from task_list_library l where l.company_id = @company_id ";

        public MytasklistService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<TaskListLibrary> TasklistLibrary(int company_id)
        {
            return Query<TaskListLibrary>(LibrarySelect + "order by l.name", new { company_id });
        }

        public TaskListLibrary TasklistLibraryDetails(int company_id, int library_id)
        {
            return Query<TaskListLibrary>(LibrarySelect + "and l.library_id = @library_id", new { company_id, library_id }).FirstOrDefault();
        }
    }

    /// <summary>The task templates of a library.</summary>
    public class TasklistTemplateService : ServiceBase
    {
        /// <summary>
        /// Ends with the company condition and a trailing space, ready for an "and …" continuation.
        /// </summary>
        private const string TemplateSelect = "select task_template_id, library_id, title, description, priority, estimated_time from task_template where company_id = @company_id ";

        public TasklistTemplateService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<TaskTemplate> TasklistLibrary(int company_id, int library_id)
        {
            return Query<TaskTemplate>(TemplateSelect + "and library_id = @library_id order by title", new { company_id, library_id });
        }

        public TaskTemplate TaskTemplateDetails(int company_id, int task_template_id)
        {
            return Query<TaskTemplate>(TemplateSelect + "and task_template_id = @task_template_id", new { company_id, task_template_id }).FirstOrDefault();
        }
    }

    /// <summary>The company's tasks made from templates (company_tasklist).</summary>
    public class CompanyTaskListServices : ServiceBase
    {
        public CompanyTaskListServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Stores the entry for the company; null when its template is not the company's.</summary>
        public CompanyTsklistsDetail Upsertcompanytasklist(CompanyTsklistsDetail task, int person_id, int company_id)
        {
            // A template id of 0 means no template and skips the check; any other id must belong
            // to the company, and the count is read as a long because count(*) returns bigint.
            if (task.task_template_id != 0 && Scalar<long>("select count(*) from task_template where task_template_id = @task_template_id and company_id = @company_id",
                new { task.task_template_id, company_id }) == 0)
                return null;
            // A new row is always inserted, and the id from returning is written back into the
            // given object; template id 0 is stored as null and a null title as an empty string.
            task.company_tasklist_id = Scalar<int>("insert into company_tasklist (company_id, create_user, task_template_id, title, description, comments, quality_value, quality, " +
                "start_time, end_time, start_date, deadline, true_false, status) values (@company_id, @person_id, @task_template_id, @title, @description, @comments, " +
                "@quality_value, @quality, @start_time, @end_time, @start_date, @deadline, @true_false, @status) returning company_tasklist_id",
                new { company_id, person_id, task_template_id = task.task_template_id == 0 ? (int?)null : task.task_template_id, title = task.title ?? "", task.description,
                    task.comments, task.quality_value, task.quality, task.start_time, task.end_time, task.start_date, task.deadline, task.true_false, task.status });
            return task;
        }
    }
}
