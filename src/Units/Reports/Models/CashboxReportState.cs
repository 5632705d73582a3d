/*
 * Stores cashbox report form choices: the two file format flags and an email string.
 */
namespace welbeTra.Core.Units.Reports.Models
{
    public class CashboxReportState
    {
        public bool PdfSelected { get; set; }

        public bool XlsSelected { get; set; }

        public string Emails { get; set; }
    }
}
