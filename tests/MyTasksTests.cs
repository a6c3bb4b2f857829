/*
 * Exercises the MyTasks endpoints for detail, status changes, pool taking, lists and filters,
 * creation, files, comments, reassignment, task-list templates and team views. xUnit builds a new
 * instance for each test, so each test gets its own user, store and role, with the user added to
 * the store in that role. Task inserts rows directly, and Col reads one column back to check what
 * an endpoint wrote. Stored statuses as the tests use them are 35 for not started, 40 for started,
 * 55 for cannot be done and 70 for done. The status codes passed to updatetaskstatus are separate
 * action codes.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class MyTasksTests
    {
        private readonly User u = new User();
        private readonly int store, role;

        /// <summary>
        /// Runs before every test, and the user must already be a store member before any task
        /// endpoint is called.
        /// </summary>
        public MyTasksTests()
        {
            store = Api.Id("insert into store(company_id, name) values (@p0, 'S') returning store_id", u.CompanyId);
            role = Api.Id("insert into role(company_id, description) values (@p0, 'Clerk') returning role_id", u.CompanyId);
            Member(u);
        }

        /// <summary>
        /// Positional insert into store_person with the store, the person and the role.
        /// </summary>
        private void Member(User who) { Api.Sql("insert into store_person values (@p0, @p1, @p2)", store, who.PersonId, role); }

        /// <summary>
        /// Inserts a task in this store created by the test user. A "to" of -1 means the test user,
        /// and null leaves the task unassigned. done_date is set to now() only when the status is
        /// 70, so done tasks can be judged against their due date.
        /// </summary>
        private int Task(int status = 35, int type = 10, int? to = -1, string due = "2030-01-01", int? parent = null, int priority = 20)
        {
            return Api.Id("insert into task(company_id, store_id, title, status, assignment_type, create_user, assigned_to, due_date, parent_task_id, priority, done_date) " +
                "values (@p0, @p1, 'T', @p2, @p3, @p4, @p5, @p6::timestamp, @p7, @p8, case when @p2 = 70 then now() end) returning task_id", u.CompanyId, store, status, type, u.PersonId,
                to == -1 ? u.PersonId : to, due, parent, priority);
        }

        /// <summary>
        /// Calls as the test user unless another user is given.
        /// </summary>
        private JToken Get(string path, User who = null) { return Api.Get("/api/v1/MyTasks/" + path, (who ?? u).Token).Json(); }

        private JToken Post(string path, object body) { return Api.Post("/api/v1/MyTasks/" + path, body, u.Token).Json(); }

        private object Col(string column, int id) { return Api.Sql("select " + column + " from task where task_id = @p0", id); }

        [Fact]
        public void TaskDetailHasFilesFeedbackDepartmentAndSubTasks()
        {
            int dept = Api.Id("insert into department(company_id, description) values (@p0, 'Sales') returning department_id", u.CompanyId);
            // The main task has priority 30, and the subtask points back to it as its parent.
            int id = Task(priority: 30), sub = Task(parent: id);
            Api.Sql("update task set department = @p0 where task_id = @p1", dept, id);
            Api.Sql("insert into task_feedback(task_id, person_id, file_name, file_data) values (@p0, @p1, 'f.txt', 'x')", id, u.PersonId);
            var d = Get("taskdetail?id=" + id);
            // Priority 30 shows as High and status 35 as Not Started. The department, the feedback
            // file and the subtask all appear in the detail.
            Assert.Equal(new object[] { "High", "Not Started", "Sales", "f.txt", sub }, new object[] { (string)d["priority"], (string)d["status_name"],
                (string)d["department"], (string)d["feedback_files"][0]["file_name"], (int)d["Subtask"][0]["task_id"] });
        }

        [Fact]
        public void StatusChangesFollowTheRules()
        {
            int id = Task();
            // Action 6 on a task not yet started fails. Action 10 sets 40, 11 returns it to 35,
            // and 10 followed by 6 gives 70.
            Assert.False((bool)Get("updatetaskstatus?status=6&task_id=" + id)["success"]);
            Assert.Equal(40, (int)Get("updatetaskstatus?status=10&task_id=" + id)["status"]);
            Assert.Equal(35, (int)Get("updatetaskstatus?status=11&task_id=" + id)["status"]);
            Get("updatetaskstatus?status=10&task_id=" + id);
            Assert.Equal(70, (int)Get("updatetaskstatus?status=6&task_id=" + id)["status"]);
            // Restart moves a done task back to 40. Cannot-be-done sets 55 and stores the
            // comments, and can-be-done sets it back to 40.
            Assert.Equal(40, (int)Get("restarttask?task_id=" + id)["status"]);
            Assert.Equal(55, (int)Post("Taskcannotbedone", new { task_id = id, comments = "no stock" })["status"]);
            Assert.Equal("no stock", Col("comments", id));
            Assert.Equal(40, (int)Post("Taskcanbedone", new { task_id = id })["status"]);
            Assert.Equal(40, Col("status", id));
            // A user from another company cannot change the task's status.
            Assert.False((bool)Get("updatetaskstatus?status=11&task_id=" + id, new User())["success"]);
        }

        [Fact]
        public void TakingAPoolTaskOfTheStore()
        {
            // A pool task (type 20) with no assignee. A colleague outside the store cannot take
            // it, but the store member can.
            int id = Task(type: 20, to: null);
            var other = new User(u.CompanyId);
            Assert.False(Get("Taskassign?id=" + id, other).ToObject<bool>());
            Assert.True(Get("Taskassign?id=" + id).ToObject<bool>());
            // Even as a member, the colleague is refused once the task is taken, and assigned_to
            // keeps the first taker.
            Member(other);
            Assert.False(Get("Taskassign?id=" + id, other).ToObject<bool>());
            Assert.Equal(u.PersonId, Col("assigned_to", id));
        }

        [Fact]
        public void AllTaskListsByStatusDateAndFilter()
        {
            int todo = Task(), started = Task(40), late = Task(70, due: "2001-01-01"), inTime = Task(70), high = Task(priority: 40, due: "2031-05-05");
            // This task belongs to a colleague through task_assignee and is left out of every list
            // below.
            Api.Sql("insert into task_assignee values (@p0, @p1)", Task(to: null), new User(u.CompanyId).PersonId);
            // Posts alltask for this store with a base status or a status and returns the sorted
            // task ids.
            System.Func<string, string, int[]> ids = (b, s) => Post("alltask", new { page_size = 20, page_no = 1, date = "", store_id = store, basestatus = b, status = s })["data"]
                .Select(t => (int)t["task_id"]).OrderBy(t => t).ToArray();
            Assert.Equal(new[] { todo, started, late, inTime, high }, ids("all_tasks", ""));
            Assert.Equal(new[] { todo, high }, ids("to_do", ""));
            Assert.Equal(new[] { started }, ids("started", ""));
            // Done tasks split by due date: inTime has its done_date before the due date and late
            // after it.
            Assert.Equal(new[] { inTime }, ids("", "done_in_time"));
            Assert.Equal(new[] { late }, ids("", "done_over_due"));
            // A priority of 40 with a start date of 2031-01-01 picks out only high.
            Assert.Equal(new[] { high }, Post("GetTasksByFilter", new { filter_priority = 40, filter_date_from = "2031-01-01" }).Select(t => (int)t["task_id"]));
        }

        [Fact]
        public void CreateTaskAndSubTask()
        {
            // A store_id of 0 gets stored as store 1. The task is assigned to its creator with
            // status 35, and the materials file goes into task_file.
            Assert.True((bool)Post("CreateTask", new { store_id = 0, title = "New", priority = 30, assignment_type = 10, Materials = new[] { new { file_name = "a.jpg", file_data = "aGk=" } } })["success"]);
            int id = Api.Id("select task_id from task where create_user = @p0 and title = 'New'", u.PersonId);
            Assert.Equal(new object[] { 1, u.PersonId, 35 }, new[] { Col("store_id", id), Col("assigned_to", id), Col("status", id) });
            int file = Api.Id("select record_id from task_file where task_id = @p0", id);
            // GetFile is called without a token and answers the stored file content.
            Assert.Equal("hi", Api.Get("/api/v1/MyTasks/GetFile?fileid=" + file).Text());
            var colleague = new User(u.CompanyId);
            // The chosen assignees go into task_assignee for the new subtask, which points to its
            // parent.
            Assert.True((bool)Post("CreateSubTask", new { parent_task_id = id, title = "Sub", chosen_assignees = new[] { colleague.PersonId } })["success"]);
            Assert.Equal(id, Api.Sql("select parent_task_id from task where title = 'Sub' and create_user = @p0", u.PersonId));
            Assert.Equal(colleague.PersonId, Api.Sql("select a.person_id from task_assignee a join task t on t.task_id = a.task_id where t.parent_task_id = @p0", id));
            // A parent id of -1 fails.
            Assert.False((bool)Post("CreateSubTask", new { parent_task_id = -1, title = "Sub", chosen_assignees = new int[0] })["success"]);
        }

        [Fact]
        public void RespondPermissionAndDeletePersonalTask()
        {
            int id = Task(40), shared = Task(to: null);
            // Responding to a started task sets 70 and stores the quick response.
            Assert.Equal(70, (int)Post("RespondToTask", new { task_id = id, quick_response = "ok" })["status"]);
            Assert.Equal("ok", Col("quick_response", id));
            // Taskpermission turns true only after the role is given a role_permission row.
            Assert.False(Get("Taskpermission").ToObject<bool>());
            Api.Sql("insert into role_permission values (@p0, 1, 20)", role);
            Assert.True(Get("Taskpermission").ToObject<bool>());
            // An unassigned task cannot be deleted, and a colleague cannot delete the user's task,
            // but its own assignee can.
            Assert.False(Get("DeleteTask?task_id=" + shared).ToObject<bool>());
            Assert.False(Get("DeleteTask?task_id=" + id, new User(u.CompanyId)).ToObject<bool>());
            Assert.True(Get("DeleteTask?task_id=" + id).ToObject<bool>());
        }

        [Fact]
        public void FeedbackFilesAndComments()
        {
            int id = Task();
            // The upload stores a task_feedback row, which is read back for the download.
            Assert.True((bool)Post("UploadFile", new { task_id = id, Files = new[] { new { file_name = "f.txt", file_data = "Ynl0ZXM=" } } })["success"]);
            int fb = Api.Id("select feedback_id from task_feedback where task_id = @p0", id);
            var file = Api.Get("/api/v1/MyTasks/GetDownloadFile?feedback_id=" + fb, u.Token);
            // The download returns the content with its file name in Content-Disposition. It gives
            // 401 without a token, 404 to another company, and 404 after Deletefile.
            Assert.Equal(new[] { "bytes", "f.txt" }, new[] { file.Text(), file.Content.Headers.ContentDisposition.FileName });
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Get("/api/v1/MyTasks/GetDownloadFile?feedback_id=" + fb).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Api.Get("/api/v1/MyTasks/GetDownloadFile?feedback_id=" + fb, new User().Token).StatusCode);
            Assert.True((bool)Get("Deletefile?task_id=" + id)["success"]);
            Assert.Equal(HttpStatusCode.NotFound, Api.Get("/api/v1/MyTasks/GetDownloadFile?feedback_id=" + fb, u.Token).StatusCode);
            // Only the author can delete the comment, and a colleague gets success false.
            int c = (int)Post("AddComment", new { task_id = id, comment = "hello" })["Comment"]["comment_id"];
            Assert.Equal("hello", (string)Get("CommentsList?Task_id=" + id)["task_comments"][0]["comment"]);
            Assert.False((bool)Get("DeleteComment?Comment_id=" + c, new User(u.CompanyId))["success"]);
            Assert.True((bool)Get("DeleteComment?Comment_id=" + c)["success"]);
        }

        [Fact]
        public void UserListAndReassign()
        {
            User a = new User(u.CompanyId), b = new User(u.CompanyId);
            Member(a); Member(b);
            // Only b has a work shift today, so only b is listed for Today. All lists a and b but
            // not the caller.
            Api.Sql("insert into work_shift values (@p0, @p1, current_date)", store, b.PersonId);
            System.Func<string, int[]> people = t => Get("userlist?Storeid=" + store + "&type=" + t)["groups"][0]["options"].Select(o => (int)o["id"]).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { a.PersonId, b.PersonId }, people("All"));
            Assert.Equal(new[] { b.PersonId }, people("Today"));
            int id = Task();
            // After reassignment to a as a direct task (type 10), a may start it.
            Assert.True((bool)Post("reassignTask", new { task_id = id, store_id = store, assignment_type = 10, chosen_assignees = new[] { a.PersonId } })["success"]);
            Assert.True((bool)Get("updatetaskstatus?status=10&task_id=" + id, a)["success"]);
            // Moved to the pool with working_today set. a, with no shift today, cannot take it,
            // while b can.
            Assert.True((bool)Post("reassignTask", new { task_id = id, store_id = store, assignment_type = 20, working_today = true })["success"]);
            Assert.False(Get("Taskassign?id=" + id, a).ToObject<bool>());
            Assert.True(Get("Taskassign?id=" + id, b).ToObject<bool>());
            // An unknown task id of -1 fails.
            Assert.False((bool)Post("reassignTask", new { task_id = -1, store_id = store, assignment_type = 20 })["success"]);
        }

        [Fact]
        public void TaskListsAndCompanyTaskList()
        {
            int lib = Api.Id("insert into task_list_library(company_id, name) values (@p0, 'Opening') returning library_id", u.CompanyId);
            int tpl = Api.Id("insert into task_template(library_id, company_id, title) values (@p0, @p1, 'Doors') returning task_template_id", lib, u.CompanyId);
            Assert.Equal(lib, (int)Get("TasklistLibrary")[0]["library_id"]);
            // The library reports 1 template, and the template's details return its title.
            Assert.Equal(1, (int)Get("TasklistLibraryDetails?id=" + lib)["template_count"]);
            Assert.Equal(tpl, (int)Get("TasktemplateList?Lib_id=" + lib)[0]["task_template_id"]);
            Assert.Equal("Doors", (string)Get("Tasktemplatedetails?task_id=" + tpl)["title"]);
            // The end_date becomes the deadline of one company_tasklist row. An unknown template
            // id fails.
            Assert.True((bool)Post("CreateCompanytasklist", new { task_template_id = tpl, title = "Open", end_date = "2030-01-02", currentTaskStatusId = 35 })["success"]);
            Assert.Equal(1L, Api.Sql("select count(*) from company_tasklist where task_template_id = @p0 and deadline = '2030-01-02'", tpl));
            Assert.False((bool)Post("CreateCompanytasklist", new { task_template_id = tpl + 1000, title = "Open" })["success"]);
        }

        [Fact]
        public void DepartmentsCategoriesAndTeamTasks()
        {
            // Two inserts run in one SQL call, giving one department and one category.
            Api.Sql("insert into department(company_id, description) values (@p0, 'Sales'); insert into task_category(company_id, description) values (@p0, 'Daily')", u.CompanyId);
            var lists = Get("GetDepartmentandCategoriesList");
            Assert.Equal(new[] { "Sales", "Daily" }, new[] { (string)lists["DepartmentsOptionsArray"][0]["text"], (string)lists["CategoriesOptionsArray"][0]["text"] });
            // Statuses 35 and 40 are requested. The user's own task groups under the role name
            // Clerk, the unassigned task groups under Unassigned, and the done task is left out.
            int mine = Task(), open = Task(to: null), done = Task(70);
            var groups = Post("GetTeamTasks?statusFirst=35&statusSecond=40&currentFolder=0&orderBy=task_id&direction=ASC&skipNumber=0", new { });
            Assert.Equal(new[] { "Clerk:" + mine, "Unassigned:" + open }, groups.SelectMany(g => g["tasks"].Select(t => g["group_name"] + ":" + t["task_id"])).OrderBy(s => s));
            // The full view of a task is fetched by task id and store id.
            Assert.Equal(mine, (int)Get("GetTeamTaskViewFullDTOByTaskID?taskID=" + mine + "&storeID=" + store)["TaskViewDTO"]["task_id"]);
        }
    }
}
