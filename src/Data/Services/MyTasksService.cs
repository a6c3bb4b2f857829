/*
 * Reads and changes a person's tasks: status changes, taking and reassigning, creation with
 * sub-tasks, assignees and files, feedback files, comments, and filtered, paged listings. Every
 * status change goes through Change, which updates a task only when it is in the company, has an
 * allowed source status and passes the Mine ownership test. Listings share the TaskSelect
 * projection, the Mine fragment, StatusRange and the whitelisted OrderBy. Creation and
 * reassignment write the task row first and then the task_assignee rows through SetAssignees,
 * which Mine later reads. Pending material files go to the separate files database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Campaign;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// The tasks of a person. Status: 35 Not Started, 40 Started, 50 Cancelled, 55 Not Doable, 70 Done.
    /// A task is the person's when it is assigned to them, or, while nobody has it, when they are one of its
    /// chosen assignees or (assignment_type 20, no chosen assignees) a member of its store.
    /// exception_returned: true lets a failure through, false answers it with false.
    /// </summary>
    public class MyTasksService : ServiceBase
    {
        private const string TaskSelect = "select t.*, t.due_date as deadline, coalesce(t.assigned_to = @person_id, false) as assigned_to_me, " +
            "trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as full_name_of_assignee from task t left join person p on p.person_id = t.assigned_to ";
        /// <summary>
        /// Because and binds tighter than or, the store branch reads as: type 20, and no chosen
        /// assignees, and the person in the task's store. Example: an unassigned type-20 task with
        /// no task_assignee rows belongs to the person if store_person links them to t.store_id;
        /// once assigned_to is set, only that person matches.
        /// </summary>
        private const string Mine = " (t.assigned_to = @person_id or t.assigned_to is null and (exists (select 1 from task_assignee a where a.task_id = t.task_id and a.person_id = @person_id)" +
            " or t.assignment_type = 20 and not exists (select 1 from task_assignee a where a.task_id = t.task_id)" +
            " and exists (select 1 from store_person sp where sp.store_id = t.store_id and sp.person_id = @person_id))) ";
        /// <summary>
        /// Maps the sort keys callers may send to real columns, ignoring case, so only these column
        /// names ever reach the ORDER BY text.
        /// </summary>
        private static readonly Dictionary<string, string> OrderColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "deadline", "t.due_date" }, { "due_date", "t.due_date" }, { "start_date", "t.start_date" }, { "priority", "t.priority" },
            { "status", "t.status" }, { "title", "t.title" }, { "task_id", "t.task_id" }
        };

        public MyTasksService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public TaskViewFullDTO GetTaskViewFullDTOByTaskIDApi(int task_id, int company_id, int person_id)
        {
            return TaskWithSubTasks(task_id, company_id, person_id, 0);
        }

        public TaskViewFullDTO GetTeamTaskViewFullDTOByTaskID(int task_id, int company_id, int person_id, int store_id)
        {
            return TaskWithSubTasks(task_id, company_id, person_id, store_id);
        }

        private TaskViewFullDTO TaskWithSubTasks(int task_id, int company_id, int person_id, int store_id)
        {
            // store_id 0 skips the store condition, which is how the personal variant reaches any
            // store; a missing task throws instead of returning null.
            var task = Query<Task>(TaskSelect + "where t.task_id = @task_id and t.company_id = @company_id and (@store_id = 0 or t.store_id = @store_id)",
                new { task_id, company_id, person_id, store_id }).FirstOrDefault();
            if (task == null)
                throw new KeyNotFoundException("Task " + task_id + " not found");
            // Sub-tasks are the rows whose parent_task_id is this task, one level down only,
            // ordered by id.
            var subtasks = Query<Task>(TaskSelect + "where t.parent_task_id = @task_id order by t.task_id", new { task_id, person_id });
            // Feedback lists are loaded with one query per task, for the parent and each sub-task,
            // and they leave out file_data.
            foreach (var t in subtasks.Concat(new[] { task }))
                t.FeedBacks = Query<TaskFeedback>("select feedback_id, task_id, file_name from task_feedback where task_id = @task_id order by feedback_id", new { t.task_id });
            // is_not_subtask is true exactly when the task has no children.
            return new TaskViewFullDTO { TaskViewDTO = task, ListTaskViewDTO = subtasks, is_not_subtask = subtasks.Count == 0 };
        }

        public bool StartTask(int person_id, int company_id, int task_id, bool exception_returned)
        {
            // Moves Not Started, Not Doable or Done back to Started: an existing start_date is
            // kept, done_date is cleared and the person becomes the assignee. Example: a Done task
            // (70) that is restarted becomes 40 with done_date null.
            return Change(person_id, company_id, task_id, "status = 40, start_date = coalesce(start_date, now()), done_date = null, assigned_to = @person_id", "35, 55, 70", null, exception_returned);
        }

        public bool DoneTask(int person_id, int company_id, string name, int task_id)
        {
            // Only a Started task (40) can become Done, and failures always propagate.
            return Change(person_id, company_id, task_id, "status = 70, done_date = now()", "40", null, true);
        }

        public bool StopTask(int person_id, int company_id, int task_id)
        {
            // Stopping returns Started (40) to Not Started (35) and leaves start_date as it is.
            return Change(person_id, company_id, task_id, "status = 35", "40", null, true);
        }

        public bool ApiTakeTask(int person_id, int company_id, int task_id, bool exception_returned)
        {
            // Taking works on Not Started or Started tasks; Mine still requires the task to be
            // unassigned or already the person's, so a task held by someone else is not taken.
            return Change(person_id, company_id, task_id, "assigned_to = @person_id, dropbox_taken = true", "35, 40", null, exception_returned);
        }

        public bool CannotBeDoneByApi(int person_id, int company_id, int store_id, int task_id, string comments, bool exception_returned)
        {
            // Marks a Not Started or Started task as Not Doable (55), storing the comments through
            // @text; null comments are stored as an empty string.
            return Change(person_id, company_id, task_id, "status = 55, comments = @text", "35, 40", comments, exception_returned);
        }

        public bool CanBeDoneByApi(int person_id, int company_id, int store_id, int task_id, bool exception_returned)
        {
            // Only a Not Doable task (55) returns to Started, and any earlier start_date is kept.
            return Change(person_id, company_id, task_id, "status = 40, start_date = coalesce(start_date, now())", "55", null, exception_returned);
        }

        /// <summary>A quick response answers the task: it is stored and the task is done.</summary>
        public bool UpdateQuickResponsebyApi(CompanyTaskUserResponse data, int person_id, int company_id)
        {
            // A Not Started task is accepted as well as a Started one, so a quick response can
            // finish a task that was never started.
            return Change(person_id, company_id, data.task_id, "quick_response = @text, status = 70, done_date = now()", "35, 40", data.quick_response, true);
        }

        /// <summary>Sets what a status change sets on a task of the person that has one of the given statuses.</summary>
        private bool Change(int person_id, int company_id, int task_id, string set, string from_statuses, string text, bool exception_returned)
        {
            try
            {
                // set and from_statuses come only from the constant strings of the callers above.
                // Change succeeds only when Execute returns exactly 1, so a task outside the
                // company, in another status or not the person's yields false without an error.
                // text is always bound, as an empty string when null, because some set clauses use
                // it.
                return Execute("update task t set " + set + " where t.task_id = @task_id and t.company_id = @company_id and t.status in (" + from_statuses + ") and" + Mine,
                    new { person_id, company_id, task_id, text = text ?? "" }) == 1;
            }
            catch (Exception)
            {
                // With exception_returned the original exception is rethrown; otherwise the
                // failure is reported as false, just like no matching row.
                if (exception_returned)
                    throw;
                return false;
            }
        }

        public bool UploadFeedBackByApi(int task_id, List<TaskFeedback> files, int person_id, int company_id)
        {
            // Each insert happens only when the task is in the company, so stored counts the files
            // actually written; the result is true when all were, which includes an empty list (0
            // == 0).
            int stored = 0;
            // A null file_name is stored as empty text and null file_data as an empty byte array.
            foreach (var file in files)
                stored += Execute("insert into task_feedback (task_id, person_id, file_name, file_data) select @task_id, @person_id, @file_name, @file_data " +
                    "where exists (select 1 from task where task_id = @task_id and company_id = @company_id)",
                    new { task_id, person_id, company_id, file_name = file.file_name ?? "", file_data = file.file_data ?? new byte[0] });
            return stored == files.Count;
        }

        public TaskFeedback GetTaskeFeedbackByRecordID(int feedback_id, int company_id)
        {
            // The join to task limits this to the company's tasks; file_data is not selected, so
            // only the metadata comes back.
            return Query<TaskFeedback>("select f.feedback_id, f.task_id, f.file_name from task_feedback f join task t on t.task_id = f.task_id " +
                "where f.feedback_id = @feedback_id and t.company_id = @company_id", new { feedback_id, company_id }).FirstOrDefault();
        }

        public TaskFeedback GetTaskFeedbackDataByRecordId(int feedback_id)
        {
            // Selects only the id and the stored bytes, for fetching the file content.
            return Query<TaskFeedback>("select feedback_id, file_data from task_feedback where feedback_id = @feedback_id", new { feedback_id }).FirstOrDefault();
        }

        /// <summary>Removes the feedback files of a task of the company.</summary>
        public bool deletefeedbackfile(int task_id, int company_id)
        {
            // Deletes every feedback file of the task at once; the result is false when there were
            // none or the task is not the company's.
            return Execute("delete from task_feedback f using task t where f.task_id = t.task_id and t.task_id = @task_id and t.company_id = @company_id", new { task_id, company_id }) > 0;
        }

        /// <summary>Stores the files sent with a new task in files (FilesDb); record_id is the new file's id.</summary>
        public List<TaskPendingMaterial> insertNewPendingMaterialByApi(List<TaskPendingMaterial> materials)
        {
            // Each file is written to the separate files database through DataManager on the files
            // connection, one insert per file; the returned file_id is set as record_id on the
            // same object, and the same list is returned.
            foreach (var m in materials)
                m.record_id = DataManager.Scalar<int>(filesConnString, filesProvider, "insert into files (file_name, file_data) values (@file_name, @file_data) returning file_id",
                    new { file_name = m.file_name ?? "", file_data = m.file_data ?? new byte[0] });
            return materials;
        }

        /// <summary>Stores a task (a sub-task when parent_task_id is a task of the company) with its assignees and files; null when the parent is not found.</summary>
        public Task CreateTasks(Task task, LoginInfo info)
        {
            // The insert-select yields no row when parent_task_id names a task outside the
            // company, so returning gives nothing. The casts give typed nulls for nullable
            // parameters used in both the select list and the where clause. assigned_to is set to
            // the creator only when assigned_to_me is set.
            task.task_id = Scalar<int>("insert into task (company_id, store_id, parent_task_id, title, description, priority, assignment_type, estimated_time, due_date, create_user, assigned_to) " +
                "select @company_id, @store_id, cast(@parent_task_id as int), @title, cast(@description as text), @priority, @assignment_type, cast(@estimated_time as int), cast(@deadline as timestamp), @person_id, cast(@assigned_to as int) " +
                "where cast(@parent_task_id as int) is null or exists (select 1 from task where task_id = @parent_task_id and company_id = @company_id) returning task_id",
                new { company_id = info.company, task.store_id, task.parent_task_id, title = task.title ?? "", task.description, task.priority, task.assignment_type, task.estimated_time,
                    task.deadline, info.person_id, assigned_to = task.assigned_to_me ? (int?)info.person_id : null });
            // A task_id of 0 is taken to mean that the insert returned no row, so no assignees or
            // files are stored.
            if (task.task_id == 0)
                return null;
            // Assignees and file rows are written only after the task exists, because they refer
            // to its new id.
            SetAssignees(task.task_id, info.company, task.chosen_assignees);
            foreach (var m in task.Materials ?? new List<TaskActionSupportMaterialView>())
                Execute("insert into task_file (task_id, record_id, file_name, file_extension) values (@task_id, @record_id, @file_name, @file_extension)",
                    new { task.task_id, m.record_id, file_name = m.file_name ?? "", m.file_extension });
            return task;
        }

        /// <summary>Deletes a personal task of the person's: one they created in the company and assigned to themselves.</summary>
        public bool DeletePersonalTask(int task_id, int person_id, int company_id)
        {
            // assigned_to = create_user limits this to tasks the person made for themselves; tasks
            // they created for someone else, and tasks of anyone else, are not deleted.
            return Execute("delete from task where task_id = @task_id and assigned_to = create_user and create_user = @person_id and company_id = @company_id",
                new { task_id, person_id, company_id }) > 0;
        }

        /// <summary>Hands a task of the company to the chosen users (assignment_type 10); the new assignees, or null.</summary>
        public List<PersonImageThumb> ReassignTaskWithNewUserByApi(Task task, LoginInfo info)
        {
            // Reassign clears the old chosen assignees before the new ones are inserted, so the
            // list is replaced rather than merged.
            if (!Reassign(task, info, 10))
                return null;
            SetAssignees(task.task_id, info.company, task.chosen_assignees);
            // Reads the stored assignees back, so ids that SetAssignees dropped as not in the
            // company are not in the answer.
            return Query<PersonImageThumb>("select p.person_id, trim(coalesce(p.first_name, '') || ' ' || coalesce(p.last_name, '')) as full_name from task_assignee a " +
                "join person p on p.person_id = a.person_id where a.task_id = @task_id order by p.person_id", new { task.task_id });
        }

        /// <summary>Hands a task to whoever of its store may take it (assignment_type 20); working_today: only those on today's shift.</summary>
        public TeamTaskGroupedDTO ReassignTaskToEligibleAssignees(Task task, LoginInfo info)
        {
            if (!Reassign(task, info, 20))
                return null;
            // With working_today, everyone on today's shift in the login's store becomes a chosen
            // assignee, so Mine matches only them; without it no rows are added and Mine falls
            // back to every member of the store.
            if (task.working_today)
                Execute("insert into task_assignee (task_id, person_id) select @task_id, person_id from work_shift where store_id = @store_id and work_date = current_date",
                    new { task.task_id, store_id = info.store });
            var group = new TeamTaskGroupedDTO { group_name = "Eligible assignees" };
            // The task is reloaded with its sub-tasks and no store condition, and only the main
            // task goes into the single group.
            group.tasks.Add(TaskWithSubTasks(task.task_id, info.company, info.person_id, 0).TaskViewDTO);
            return group;
        }

        private bool Reassign(Task task, LoginInfo info, int assignment_type)
        {
            // The store always comes from the login info and dropbox_taken is reset; exactly one
            // updated row counts as success.
            bool done = Execute("update task set assignment_type = @assignment_type, store_id = @store_id, assigned_to = @assigned_to, dropbox_taken = false " +
                "where task_id = @task_id and company_id = @company_id", new { assignment_type, store_id = info.store, assigned_to = task.assigned_to_me ? (int?)info.person_id : null,
                task.task_id, company_id = info.company }) == 1;
            // Old assignees are removed only on success, so a failed reassignment leaves them in
            // place.
            if (done)
                Execute("delete from task_assignee where task_id = @task_id", new { task.task_id });
            return done;
        }

        private void SetAssignees(int task_id, int company_id, List<int> person_ids)
        {
            // Only ids that are persons of the company are inserted. Example: [3, 3, 9], where 9
            // is not in the company, inserts rows for 3 only, one for each company_person row
            // matching 3; a null list inserts nothing.
            Execute("insert into task_assignee (task_id, person_id) select @task_id, person_id from company_person where company_id = @company_id and person_id = any(@person_ids)",
                new { task_id, company_id, person_ids = (person_ids ?? new List<int>()).ToArray() });
        }

        public TaskComment InsertTaskToComment(int task_id, string comment, int company_id, int person_id, int store_id, string username, bool exception_returned)
        {
            // Nothing is inserted when the task is not the company's, and the result is then null;
            // otherwise returning * gives back the stored row with its generated values.
            return Query<TaskComment>("insert into task_comment (task_id, person_id, store_id, username, comment) select @task_id, @person_id, @store_id, @username, @comment " +
                "where exists (select 1 from task where task_id = @task_id and company_id = @company_id) returning *",
                new { task_id, person_id, store_id, username = username ?? "", comment = comment ?? "", company_id }).FirstOrDefault();
        }

        /// <summary>Deletes a comment the person wrote on a task of the company.</summary>
        public bool DeleteTaskCommentbyApi(int comment_id, int company_id, int person_id)
        {
            // Only the comment's author can delete it, and only on a task of the company.
            return Execute("delete from task_comment c using task t where t.task_id = c.task_id and c.comment_id = @comment_id and c.person_id = @person_id and t.company_id = @company_id",
                new { comment_id, company_id, person_id }) > 0;
        }

        /// <summary>A task, with its comments when with_comments.</summary>
        public Task GetTaskInfoDetails(int task_id, bool with_comments)
        {
            // person_id is bound as 0 because TaskSelect needs the parameter; assigned_to_me then
            // comes out false unless the task is assigned to person 0.
            var task = Query<Task>(TaskSelect + "where t.task_id = @task_id", new { task_id, person_id = 0 }).FirstOrDefault();
            if (task != null && with_comments)
                task.task_comments = Query<TaskComment>("select * from task_comment where task_id = @task_id order by comment_id", new { task_id });
            return task;
        }

        /// <summary>A WHERE fragment (" and …") for the filters; only parsed dates and numbers go into it.</summary>
        public string ConstructWhereForTaskFiltres(MyTasksFilters filters)
        {
            string where = "";
            if (filters == null)
                return where;
            DateTime date;
            // Dates are rewritten as yyyy-MM-dd, so only digits and dashes enter the SQL; an
            // unparsable string adds no condition.
            if (DateTime.TryParse(filters.filter_date_from, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                where += " and t.due_date >= '" + date.ToString("yyyy-MM-dd") + "'";
            // The upper bound is the following day and is exclusive, so tasks due at any time on
            // the to-date itself are included.
            if (DateTime.TryParse(filters.filter_date_to, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                where += " and t.due_date < '" + date.AddDays(1).ToString("yyyy-MM-dd") + "'";
            // The numeric filters are ints, so only digits are concatenated; 0 means no filter.
            if (filters.filter_priority != 0)
                where += " and t.priority = " + filters.filter_priority;
            if (filters.filter_department != 0)
                where += " and t.department = " + filters.filter_department;
            if (filters.filter_category != 0)
                where += " and t.category_id = " + filters.filter_category;
            return where;
        }

        public string ConstructWhereForGroupedTeamTaskFiltres(TeamTasksFilters filters, int person_id)
        {
            // TeamTasksFilters is passed where MyTasksFilters is expected, so the same filters and
            // rules apply.
            return ConstructWhereForTaskFiltres(filters);
        }

        /// <summary>The person's tasks with a status from from_status to to_status (to 0: up to Done), in the stores (none: any).</summary>
        public List<Task> GetAllTasksByStatus(int person_id, int company_id, int from_status, int to_status, string order_by, string direction,
            List<int> store_ids, string query_where, int completion_type, int page_size, int offset)
        {
            // query_where goes in before ORDER BY and must begin with " and", as
            // ConstructWhereForTaskFiltres produces. An empty store list gives cardinality 0 and
            // matches every store, and completion_type 0 matches any. A page_size of 0 or less
            // binds a null limit, which PostgreSQL treats as no limit.
            return Query<Task>(TaskSelect + "where t.company_id = @company_id and" + Mine + "and " + StatusRange(to_status) +
                " and (cardinality(@store_ids) = 0 or t.store_id = any(@store_ids)) and (@completion_type = 0 or t.completion_type = @completion_type) " +
                query_where + OrderBy(order_by, direction) + " limit @limit offset @offset",
                new { person_id, company_id, from_status, to_status, store_ids = (store_ids ?? new List<int>()).ToArray(), completion_type, limit = page_size > 0 ? (int?)page_size : null, offset });
        }

        /// <summary>The tasks of the stores (currentFolder: one store, 0 all), grouped by the role of their assignee.</summary>
        public List<TeamTaskGroupedDTO> GetAllGroupedByRoleTeamTasksByStatus(int person_id, int company_id, int statusFirst, int statusSecond, int currentFolder,
            string orderBy, string direction, List<int> store_ids, string query, int page_size, int offset, bool filter_assign_by_me)
        {
            // Replace inserts group_name just before "from task t" in TaskSelect. group_name is
            // the role of the assignee in the task's store, or 'Unassigned' when there is no
            // assignee or no role. Unlike GetAllTasksByStatus, store_ids must list the store,
            // since an empty array matches nothing, and page_size is used as given, so 0 returns
            // no rows.
            var tasks = Query<TeamTaskRow>(TaskSelect.Replace("from task t", ", coalesce(r.description, 'Unassigned') as group_name from task t") +
                "left join store_person sp on sp.store_id = t.store_id and sp.person_id = t.assigned_to left join role r on r.role_id = sp.role_id " +
                "where t.company_id = @company_id and t.store_id = any(@store_ids) and (@store_id = 0 or t.store_id = @store_id) and " + StatusRange(statusSecond) +
                (filter_assign_by_me ? " and t.create_user = @person_id " : " ") + query + OrderBy(orderBy, direction) + " limit @page_size offset @offset",
                new { person_id, company_id, from_status = statusFirst, to_status = statusSecond, store_id = currentFolder, store_ids = (store_ids ?? new List<int>()).ToArray(), page_size, offset });
            // Grouping happens after paging, so the groups hold only this page's rows; LINQ
            // GroupBy keeps the groups in the order their first row appears in the sorted result.
            return tasks.GroupBy(t => t.group_name).Select(g => new TeamTaskGroupedDTO { group_name = g.Key, tasks = g.ToList<Task>() }).ToList();
        }

        /// <summary>
        /// Adds the group_name column to Task so the joined query maps into one type; rows are
        /// upcast back to Task inside the groups.
        /// </summary>
        private class TeamTaskRow : Task
        {
            public string group_name { get; set; }
        }

        private static string StatusRange(int to_status)
        {
            // to_status 0 means up to, but not including, Done. Example: from 35 and to 0 give 35
            // to 69; from 35 and to 70 give 35 to 70 inclusive.
            return to_status == 0 ? "t.status >= @from_status and t.status < 70" : "t.status between @from_status and @to_status";
        }

        private static string OrderBy(string order_by, string direction)
        {
            string column;
            if (order_by == null || !OrderColumns.TryGetValue(order_by, out column))
                column = "t.due_date";
            // A null or unknown key falls back to t.due_date, and any direction other than DESC,
            // in any case, sorts ascending. t.task_id breaks ties so that pages keep a stable
            // order.
            return " order by " + column + (string.Equals(direction, "DESC", StringComparison.OrdinalIgnoreCase) ? " desc" : " asc") + ", t.task_id";
        }
    }
}
