using System;

namespace SELMELIN.POCOs.MyTaskList
{
    /// <summary>What a company task list entry and the request that makes one share.</summary>
    public class CompanyTsklistsFields
    {
        public int task_template_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public string quality_value { get; set; }
        public string quality { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public DateTime? start_date { get; set; }
        public bool true_false { get; set; }
    }

    /// <summary>A row of company_tasklist: a task of the company made from a task template.</summary>
    public class CompanyTsklistsDetail : CompanyTsklistsFields
    {
        public int company_tasklist_id { get; set; }
        public int company_id { get; set; }
        public DateTime? deadline { get; set; }
        public int status { get; set; }
        public int create_user { get; set; }
    }

    public class CompanyTsklistsDTO : CompanyTsklistsFields
    {
        public DateTime? end_date { get; set; }
        public int currentTaskStatusId { get; set; }
    }
}
