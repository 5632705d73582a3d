/*
 * Declares two async report requests that share their inputs: a date range, a
 * DebitCreditReportTypeEnum, department ids and a file type. One request is for a file; the other
 * also takes mail addresses.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Reports.Services.Abstractions
{
    public interface IMoneyTransferReportOperationService
    {
        Task<TryResult<ReportResult>> GetReportToFile(DateTime dateStart, DateTime dateEnd, DebitCreditReportTypeEnum type,
                                                      List<string> departmentIds, FileTypeEnum fileType);

        /// <summary>
        /// Takes the same parameters as GetReportToFile plus the list of mail addresses, and both
        /// calls return TryResult&lt;ReportResult&gt;.
        /// </summary>
        Task<TryResult<ReportResult>> GetReportToMail(DateTime dateStart, DateTime dateEnd, DebitCreditReportTypeEnum type,
                                                      List<string> departmentIds, FileTypeEnum fileType, List<string> mails);
    }
}
