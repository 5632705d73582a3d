/*
 * Keeps the last barcode number both in memory and in settings under the key LastBarcode. The
 * constructor reads it once; SetLastBarcode updates both copies, and GetActualBarcode works out
 * the next number from the in-memory copy.
 */
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    public class BarcodeSaverService : IBarcodeSaverService
    {
        private readonly ISettingsBaseService _settingsBaseService;

        private long LastBarcode { get; set; }

        public BarcodeSaverService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            LastBarcode = _settingsBaseService.Get<long>(0, nameof(LastBarcode));
        }

        public void SetLastBarcode(long barcode)
        {
            LastBarcode = barcode;
            _settingsBaseService.Set(LastBarcode, nameof(LastBarcode));
        }

        public long GetActualBarcode()
        {
            // A value of 0 is returned as is; any other value gives the following number, so 41
            // gives 42.
            if(LastBarcode == 0)
                return LastBarcode;
            return LastBarcode + 1;
        }
    }
}
