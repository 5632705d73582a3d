/*
 * Builds a web access code from six cryptographically random digits followed by the barcode's last
 * four digits, using rejection sampling so every six-digit prefix is equally likely.
 */
using System;
using System.Security.Cryptography;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    public class WebAccessCodeService : IWebAccessCodeService
    {
        public string GetWebAccessCode(long barcode)
        {
            var prefix = GetRandomNumber(1_000_000);
            // For example, prefix 42 with barcode 123456789 gives "0000426789"; the suffix is not
            // padded, so barcode 1000005 adds only "5".
            return $"{prefix:D6}{barcode % 10_000}";
        }

        private static int GetRandomNumber(int maxExclusive)
        {
            var bytes = new byte[4];
            var limit = uint.MaxValue - uint.MaxValue % (uint)maxExclusive;
            using (var rng = RandomNumberGenerator.Create())
            {
                uint value;
                do
                {
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);
                return (int)(value % (uint)maxExclusive);
            }
        }
    }
}
