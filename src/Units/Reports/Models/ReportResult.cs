/*
 * Result of a report request: error text, a mail flag and file bytes.
 */
namespace welbeTra.Core.Units.Reports.Models
{
    public class ReportResult
    {
        public string ErrorMessage;
        public bool ToMail;
        public byte[] File;
    }
}
