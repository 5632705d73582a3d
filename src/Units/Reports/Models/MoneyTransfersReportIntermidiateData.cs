/*
 * Holds money transfers request values (dates, department ids, file format and mail list) as plain
 * fields with no JSON names.
 */
using welbeTra.Core.Units.Reports.Enums;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.Models
{
    public class MoneyTransfersReportIntermidiateData
    {
        public long DateStart;
        public long DateEnd;
        public List<string> DepartmentIds;
        public FileTypeEnum FileType;
        public List<string> Mails;
    }
}
