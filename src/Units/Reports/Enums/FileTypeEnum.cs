/*
 * Output formats with implicit values: Pdf is 0 and Xls is 1.
 */
namespace welbeTra.Core.Units.Reports.Enums
{
    public enum FileTypeEnum
    {
        Pdf,

        Xls
    }
}
