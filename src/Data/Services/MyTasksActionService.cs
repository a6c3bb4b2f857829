/*
 * Supplies what a task detail view needs beside the task itself: its attached files, its
 * department and its current status. File lookups go through one private query that joins
 * task_file to task, so a company sees only files of its own tasks, and the caller chooses whether
 * to match by task id or by action header id. Each single-row lookup returns null when nothing
 * matches in that company.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Services
{
    /// <summary>What the task detail shows besides the task: its files, department and status.</summary>
    public class MyTasksActionService : ServiceBase
    {
        public MyTasksActionService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        public List<TaskActionSupportMaterialView> GetTaskfiledetails(long task_id, int company_id)
        {
            return Files("f.task_id = @id", task_id, company_id);
        }

        public List<TaskActionSupportMaterialView> GetTaskfiledetailsbyHeaderid(long task_action_header_id, int company_id)
        {
            return Files("f.task_action_header_id = @id", task_action_header_id, company_id);
        }

        private List<TaskActionSupportMaterialView> Files(string where, long id, int company_id)
        {
            // where comes only from the two constant fragments above, and both bind the id as @id.
            return Query<TaskActionSupportMaterialView>("select f.record_id, f.file_name, f.file_extension from task_file f join task t on t.task_id = f.task_id " +
                "where " + where + " and t.company_id = @company_id order by f.record_id", new { id, company_id });
        }

        public DepartmentDto GetDepartment(int? department_id, int company_id)
        {
            // A null department_id is sent as 0, so the query still runs but finds nothing unless
            // a department has id 0.
            return Query<DepartmentDto>("select department_id, description from department where department_id = @department_id and company_id = @company_id",
                new { department_id = department_id ?? 0, company_id }).FirstOrDefault();
        }

        public StatusDTO GetstatusByid(int task_id, int company_id)
        {
            return Query<StatusDTO>("select status from task where task_id = @task_id and company_id = @company_id", new { task_id, company_id }).FirstOrDefault();
        }
    }
}
