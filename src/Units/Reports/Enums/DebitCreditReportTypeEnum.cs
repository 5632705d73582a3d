namespace welbeTra.Core.Units.Reports.Enums
{
    /// <summary>
    /// Company builds the report by company. The two department values split the report by
    /// departments, in simple or full form.
    /// </summary>
    public enum DebitCreditReportTypeEnum
    {
        Company,
        #region ReSharper Visibility
        // ReSharper disable once UnusedMember.Global
        DepartmentsSimple,

        // ReSharper disable once UnusedMember.Global
        DepartmentsFull 
        #endregion
    }
}
