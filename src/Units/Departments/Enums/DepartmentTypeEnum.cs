/*
 * Department kinds stored as ints. Default is 0, the value an unset field holds.
 */
namespace welbeTra.Core.Units.Departments.Enums
{
    /// <summary>
    /// направление подразделения
    /// </summary>
    public enum DepartmentTypeEnum
    {
        Default = 0,
        Station = 1,
        Callout = 2
    }
}
