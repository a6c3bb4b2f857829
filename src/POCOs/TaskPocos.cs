using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>Who does a task job: the person, the company and the store.</summary>
    public class LoginInfo
    {
        public int company { get; set; }
        public int person_id { get; set; }
        public int store { get; set; }
        public string name { get; set; }
    }

    /// <summary>A file attached to a task (a row of task_file; the bytes are in files, served by GetFile).</summary>
    public class TaskActionSupportMaterialView
    {
        public string State { get; set; }
        public string file_extension { get; set; }
        public string file_name { get; set; }
        public int record_id { get; set; }
    }

    public class Generic_DropdownList
    {
        public int id { get; set; }
        public string text { get; set; }
    }

    /// <summary>Options in groups: each group has a label and its options.</summary>
    public class GenericOptgroupOption
    {
        public string label { get; set; }
        public List<Generic_DropdownList> options { get; set; } = new List<Generic_DropdownList>();
        public List<GenericOptgroupOption> groups { get; set; } = new List<GenericOptgroupOption>();
    }
}
