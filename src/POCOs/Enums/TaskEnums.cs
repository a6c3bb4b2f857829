namespace SELMELIN.POCOs.Enums
{
    /// <summary>A task's stored status.</summary>
    public enum TaskStatus
    {
        NotStarted = 35,
        Started = 40,
        Cancelled = 50,
        NotDoable = 55,
        Done = 70
    }

    /// <summary>A module whose permissions roles are given (role_permission.module).</summary>
    public enum ModulePermission
    {
        MyTasks = 1
    }

    /// <summary>What a role may do in a module (role_permission.permission).</summary>
    public enum PermissionType
    {
        Edit = 20
    }
}
