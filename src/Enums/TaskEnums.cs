/// <summary>
/// Task types with explicit values 1 to 4; no member equals 0.
/// </summary>
public static class TaskEnums
{
    public enum TASK_TYPE
    {
        ORDER = 1,
        CUSTOMER = 2,
        WORKER = 3,
        GENERAL = 4
    }
}
