/*
 * Carries a file path and a file name, set together in the constructor; both fields stay public
 * and writable.
 */
namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class OpenReportToViewParameter
    {
        public string FilePath;

        public string FileName;

        public OpenReportToViewParameter(string filePath, string fileName)
        {
            FilePath = filePath;
            FileName = fileName;
        }
    }
}
