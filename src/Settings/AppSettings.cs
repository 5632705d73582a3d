/*
 * Mutable static defaults shared app-wide; not readonly, so any code can reassign them at runtime.
 */
namespace welbeTra.Core.Settings
{
    public class AppSettings
    {
        public static int DefaultPageSize = 300;
        public static int DocumentsLifeTimeInDays = 33;
        public static string DatabaseName = "aldaLin.db";
        public static int StartHours = 5;
        public static int EndHours = 22;
    }
}
