/*
 * Maps an offline command name to a priority from 0 to 3 using exact, case-sensitive matches.
 */
namespace welbeTra.Core.Units.OfflineData.Factories
{
    public static class OfflineCommandProirityFactory
    {
        static public int GetOfflineComandPriority(string command)
        {
            switch (command)
            {
                case "save_clinic":
                case "save_patient":
                case "save_duty":
                case "update_order_barcode":
                case "add_payment": return 0;

                case "save_doctor":
                case "save_order":
                case "proceed_order": return 1;

                case "save_callout":
                case "add_order_refund": return 2;

                // Any unlisted name, and also null, gets 3, so a new command needs its own case to
                // get 0, 1 or 2.
                default: return 3;
            }
        }
    }
}
