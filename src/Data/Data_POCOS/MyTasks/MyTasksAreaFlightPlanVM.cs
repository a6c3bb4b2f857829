using System.Collections.Generic;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    /// <summary>The filter options of the task lists: departments and categories.</summary>
    public class MyTasksAreaFlightPlanVM
    {
        public List<Generic_DropdownList> CategoriesOptionsArray { get; set; }
        public List<Generic_DropdownList> DepartmentsOptionsArray { get; set; }
    }
}
