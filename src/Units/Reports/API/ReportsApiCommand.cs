/*
 * Defines a fixed set of report commands as shared static instances, each pairing an integer value
 * with a snake_case command string handed to the TypesafeEnum base. Callers pick an instance such
 * as GetOrderReport instead of passing raw numbers or strings. Most report kinds appear twice:
 * once as a fetch command and once as a variant whose string ends in "_to_email" or "_to_mail".
 */
using System;
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Reports.API
{
    /// <summary>
    /// Represents command to perform API operation
    /// </summary>
    internal class ReportsApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Forwards both arguments to TypesafeEnum unchanged; this class adds no state of its own,
        /// so whatever an instance carries comes from the value and name kept by the base.
        /// </summary>
        public ReportsApiCommand(int value, string name) : base(value, name)
        {
        }

        #region Reports
        /// <summary>
        /// Int32.Parse on a digit-only literal returns that number, so this value is 1. The string
        /// need not match the field name: OnUpdateDailyDepartmentEarning below maps to
        /// "update_daily_department_earning".
        /// </summary>
        public static readonly ReportsApiCommand GetDailyDepartmentEarnings = new ReportsApiCommand(Int32.Parse("1"), "get_daily_department_earnings");
        public static readonly ReportsApiCommand OnUpdateDailyDepartmentEarning = new ReportsApiCommand(Int32.Parse("2"), "update_daily_department_earning");
        public static readonly ReportsApiCommand GetSimpleDoctorReport = new ReportsApiCommand(Int32.Parse("3"), "get_simple_doctor_report");
        public static readonly ReportsApiCommand GetDoctorReport = new ReportsApiCommand(Int32.Parse("4"), "get_doctor_report");
        public static readonly ReportsApiCommand GetSimpleOrderReport = new ReportsApiCommand(Int32.Parse("5"), "get_simple_order_report");
        public static readonly ReportsApiCommand GetOrderReport = new ReportsApiCommand(Int32.Parse("6"), "get_order_report");

        /// <summary>
        /// The strings in this group drop the "get_" prefix that the field names carry and end in
        /// "_to_email", while later mail variants end in "_to_mail".
        /// </summary>
        public static readonly ReportsApiCommand GetSimpleOrderReportToMail = new ReportsApiCommand(Int32.Parse("7"), "simple_order_report_to_email");
        public static readonly ReportsApiCommand GetOrderReportToMail = new ReportsApiCommand(Int32.Parse("8"), "order_report_to_email");
        public static readonly ReportsApiCommand GetSimpleDoctorReportToMail = new ReportsApiCommand(Int32.Parse("9"), "simple_doctor_report_to_email");
        public static readonly ReportsApiCommand GetDoctorReportToMail = new ReportsApiCommand(Int32.Parse("10"), "doctor_report_to_email");
        /// <summary>
        /// Both cashbox strings keep the "get_" prefix, and the mail variant ends in "_to_mail".
        /// </summary>
        public static readonly ReportsApiCommand GetCashboxesReport = new ReportsApiCommand(Int32.Parse("11"), "get_cashboxes_report");
        public static readonly ReportsApiCommand GetCashboxesReportToMail = new ReportsApiCommand(Int32.Parse("12"), "get_cashboxes_report_to_mail");

        /// <summary>
        /// The company-wide report's string has no "by_company" part, only
        /// "get_money_transfers_report", whereas the department reports below spell out
        /// "by_departments".
        /// </summary>
        public static readonly ReportsApiCommand GetMoneyTransfersReportByCompany = new ReportsApiCommand(Int32.Parse("13"), "get_money_transfers_report");
        public static readonly ReportsApiCommand GetSimpleMoneyTransfersReportByDepartments = new ReportsApiCommand(Int32.Parse("14"), "get_simple_money_transfers_by_departments_report");
        public static readonly ReportsApiCommand GetMoneyTransfersReportByDepartments = new ReportsApiCommand(Int32.Parse("15"), "get_money_transfers_by_departments_report");

        public static readonly ReportsApiCommand GetMoneyTransfersReportByCompanyToMail = new ReportsApiCommand(Int32.Parse("16"), "get_money_transfers_report_to_mail");
        public static readonly ReportsApiCommand GetSimpleMoneyTransfersReportByDepartmentsToMail = new ReportsApiCommand(Int32.Parse("17"), "get_simple_money_transfers_by_departments_report_to_mail");
        public static readonly ReportsApiCommand GetMoneyTransfersReportByDepartmentsToMail = new ReportsApiCommand(Int32.Parse("18"), "get_money_transfers_by_departments_report_to_mail");
        
        
        /// <summary>
        /// Field names spell Nurce while the strings spell nurse, and GetNurceReport maps to the
        /// "simple" nurse string while GetNurceDetailReport maps to the plain "get_nurse_report".
        /// </summary>
        public static readonly ReportsApiCommand GetNurceReport = new ReportsApiCommand(Int32.Parse("19"), "get_simple_nurse_report");
        public static readonly ReportsApiCommand GetNurceReportToMail = new ReportsApiCommand(Int32.Parse("20"), "get_simple_nurse_report_to_mail");

        public static readonly ReportsApiCommand GetNurceDetailReport = new ReportsApiCommand(Int32.Parse("21"), "get_nurse_report");
        public static readonly ReportsApiCommand GetNurceDetailReportToMail = new ReportsApiCommand(Int32.Parse("22"), "get_nurse_report_to_mail");

        public static readonly ReportsApiCommand GetServicesReport = new ReportsApiCommand(Int32.Parse("23"), "get_services_report");
        /// <summary>
        /// The detail services report is sent as the report grouped by creator, so its string
        /// differs in form from its field name.
        /// </summary>
        public static readonly ReportsApiCommand GetServicesDetailReport = new ReportsApiCommand(Int32.Parse("24"), "get_services_grouping_by_creator_report");
        public static readonly ReportsApiCommand GetPatientsReport = new ReportsApiCommand(Int32.Parse("25"), "get_patients_report");

        /// <summary>
        /// GetCreditReport is sent as the money transfers category report, a string that shares no
        /// words with the field name.
        /// </summary>
        public static readonly ReportsApiCommand GetCreditReport = new ReportsApiCommand(Int32.Parse("26"), "get_money_transfers_category_report");

        public static readonly ReportsApiCommand GetDiscountTypesReport = new ReportsApiCommand(Int32.Parse("27"), "get_discounts_report");

        public static readonly ReportsApiCommand GetDiscountTypesReportToMail = new ReportsApiCommand(Int32.Parse("27"), "get_discounts_report_to_mail");

        /// <summary>
        /// These mail variants reuse the string of their fetch form from above with "_to_mail"
        /// appended, as in "get_services_report" becoming "get_services_report_to_mail".
        /// </summary>
        public static readonly ReportsApiCommand GetServicesReportToMail = new ReportsApiCommand(Int32.Parse("28"), "get_services_report_to_mail");
        public static readonly ReportsApiCommand GetServicesDetailReportToMail = new ReportsApiCommand(Int32.Parse("29"), "get_services_grouping_by_creator_report_to_mail");
        public static readonly ReportsApiCommand GetPatientsReportToMail = new ReportsApiCommand(Int32.Parse("30"), "get_patients_report_to_mail");

        #endregion

    }
}
