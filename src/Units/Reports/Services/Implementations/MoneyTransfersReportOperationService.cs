/*
 * Builds money-transfer reports in one of three layouts and either downloads them as a file or has
 * the reports API handle them for mailing. Both public entry points convert the date range to UTC
 * milliseconds, pack the inputs into one intermediate object and switch on the report type to pick
 * a private builder. Each builder copies that object into a request DTO. It then calls the reports
 * API on the mail path or the file fetch service on the download path. It wraps the outcome in a
 * TryResult whose ReportResult has its ToMail flag set to the path taken.
 */
using welbeTra.Core.Common.Abstractions;
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Models;
using System.Threading.Tasks;
using welbeTra.Core.Units.Reports.Enums;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Reports.Services.Abstractions;

namespace welbeTra.Core.Units.Reports.Services.Implementations
{
    public class MoneyTransfersReportOperationService : IMoneyTransferReportOperationService
    {
        /// <summary>
        /// Used only on the mail path; its response has a success flag and an ErrorKey but no
        /// report content.
        /// </summary>
        private readonly IReportsApiService _reportsApiService;
        /// <summary>
        /// Used only on the download path; a successful response's Result exposes the report bytes
        /// through Report.
        /// </summary>
        private readonly IFilesFetchService _filesFetchService;

        public MoneyTransfersReportOperationService(IReportsApiService reportsApiService, IFilesFetchService filesFetchService)
        {
            _reportsApiService = reportsApiService;
            _filesFetchService = filesFetchService;
        }

        /// <summary>
        /// Returns the report bytes to the caller; Mails is not set on the intermediate data, and
        /// the false flag sends every builder down the file fetch branch.
        /// </summary>
        public Task<TryResult<ReportResult>> GetReportToFile(DateTime dateStart, DateTime dateEnd, DebitCreditReportTypeEnum type, List<string> departmentIds, FileTypeEnum fileType)
        {
            var data = new MoneyTransfersReportIntermidiateData()
            {
                DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart.ToUniversalTime()),
                DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd.ToUniversalTime()),
                DepartmentIds = departmentIds,
                FileType = fileType
            };

            // Only these three types are handled; any other enum value falls through to the
            // failure result below.
            switch (type)
            {
                case DebitCreditReportTypeEnum.Company:
                    return ByCompany(data, false);
                case DebitCreditReportTypeEnum.DepartmentsSimple:
                    return ByDepartmentsSimple(data, false);
                case DebitCreditReportTypeEnum.DepartmentsFull:
                    return ByDepartments(data, false);
            }
            // An unhandled type yields a failed result with no File and no ErrorMessage; only
            // ToMail is set, false here to match the download path.
            return Task.FromResult(TryResult.Create(false, new ReportResult()
            {
                ToMail = false
            }));
        }

        /// <summary>
        /// Same as GetReportToFile except that the mail list is kept and the true flag routes each
        /// builder to the reports API, whose response carries no file.
        /// </summary>
        public Task<TryResult<ReportResult>> GetReportToMail(DateTime dateStart, DateTime dateEnd, DebitCreditReportTypeEnum type, List<string> departmentIds, FileTypeEnum fileType, List<string> mails)
        {
            var data = new MoneyTransfersReportIntermidiateData()
            {
                DateStart = DateConvertor.DateTimeInUtcMilliseconds(dateStart.ToUniversalTime()),
                DateEnd = DateConvertor.DateTimeInUtcMilliseconds(dateEnd.ToUniversalTime()),
                DepartmentIds = departmentIds,
                FileType = fileType,
                Mails = mails
            };

            switch (type)
            {
                case DebitCreditReportTypeEnum.Company:
                    return ByCompany(data, true);
                case DebitCreditReportTypeEnum.DepartmentsSimple:
                    return ByDepartmentsSimple(data, true);
                case DebitCreditReportTypeEnum.DepartmentsFull:
                    return ByDepartments(data, true);
            }
            // An unhandled type fails the same way as in GetReportToFile, but with ToMail true to
            // match the mail path.
            return Task.FromResult(TryResult.Create(false, new ReportResult()
            {
                ToMail = true
            }));
        }

        /// <summary>
        /// Company-wide report: the DTO takes the dates, file type and mails but not DepartmentIds,
        /// so any department list passed in is not used here.
        /// </summary>
        private async Task<TryResult<ReportResult>> ByCompany(MoneyTransfersReportIntermidiateData data, bool toMail)
        {
            var dto = new GetMoneyTransfersReportByCompany()
            {
                DateEnd = data.DateEnd,
                DateStart = data.DateStart,
                FileType = data.FileType,
                Mails = data.Mails
            };

            if (toMail)
            {
                var result = await _reportsApiService.GetMoneyTransfersReportByCompany(dto);
                // No bytes come back on the mail path, so both outcomes carry an empty array; on
                // failure the API's ErrorKey is copied into ErrorMessage.
                return result.OperationSucceeded ? TryResult.Create(true, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true
                }) : TryResult.Create(false, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true,
                    ErrorMessage = result.ErrorKey
                });
            }
            else
            {
                var result = await _filesFetchService.GetMoneyTransfersReportByCompany(dto);

                // A failed download returns an empty array and, unlike the mail path, sets no
                // ErrorMessage.
                if (!result.OperationSucceeded)
                {
                    return TryResult.Create(false, new ReportResult
                    {
                        File = new byte[0],
                        ToMail = false
                    });
                }
                // Result is read only after the success check above.
                var file = result.Result;
                return TryResult.Create(true, new ReportResult()
                {
                    File = file.Report,
                    ToMail = false
                });
            }
        }

        /// <summary>
        /// Same flow as ByCompany, but the DTO also carries DepartmentIds, and it calls the simple
        /// variants of the API and fetch methods.
        /// </summary>
        private async Task<TryResult<ReportResult>> ByDepartmentsSimple(MoneyTransfersReportIntermidiateData data, bool toMail)
        {
            var dto = new GetMoneyTransfersReportByDepartments()
            {
                DateEnd = data.DateEnd,
                DateStart = data.DateStart,
                FileType = data.FileType,
                Mails = data.Mails,
                DepartmentIds = data.DepartmentIds
            };

            if (toMail)
            {
                var result = await _reportsApiService.GetSimpleMoneyTransfersReportByDepartments(dto);
                return result.OperationSucceeded ? TryResult.Create(true, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true
                }) : TryResult.Create(false, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true,
                    ErrorMessage = result.ErrorKey
                });
            }
            else
            {
                var result = await _filesFetchService.GetSimpleMoneyTransfersReportByDepartments(dto);

                if (!result.OperationSucceeded)
                {
                    return TryResult.Create(false, new ReportResult
                    {
                        File = new byte[0],
                        ToMail = false
                    });
                }
                var file = result.Result;
                return TryResult.Create(true, new ReportResult()
                {
                    File = file.Report,
                    ToMail = false
                });
            }
        }

        /// <summary>
        /// Uses the same DTO as ByDepartmentsSimple; only the API and fetch methods it calls
        /// differ.
        /// </summary>
        private async Task<TryResult<ReportResult>> ByDepartments(MoneyTransfersReportIntermidiateData data, bool toMail)
        {
            var dto = new GetMoneyTransfersReportByDepartments()
            {
                DateEnd = data.DateEnd,
                DateStart = data.DateStart,
                FileType = data.FileType,
                Mails = data.Mails,
                DepartmentIds = data.DepartmentIds
            };

            if (toMail)
            {
                var result = await _reportsApiService.GetMoneyTransfersReportByDepartments(dto);
                return result.OperationSucceeded ? TryResult.Create(true, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true
                }) : TryResult.Create(false, new ReportResult()
                {
                    File = new byte[0],
                    ToMail = true,
                    ErrorMessage = result.ErrorKey
                });
            }
            else
            {
                var result = await _filesFetchService.GetMoneyTransfersReportByDepartments(dto);

                // As in the other builders, this failure is reported without an error message.
                if (!result.OperationSucceeded)
                {
                    return TryResult.Create(false, new ReportResult
                    {
                        File = new byte[0],
                        ToMail = false
                    });
                }
                var file = result.Result;
                return TryResult.Create(true, new ReportResult()
                {
                    File = file.Report,
                    ToMail = false
                });
            }
        }
    }
}
