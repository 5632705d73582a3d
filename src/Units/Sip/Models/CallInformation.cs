/*
 * Holds the dialed number, the caller's id and display text, and the dialed string of one call.
 */
namespace welbeTra.Core.Units.Sip.Models
{
    public class CallInformation
    {
        public string Dialed { get; set; }
        public string CallerId { get; set; }
        public string CallerDisplay { get; set; }
        public string DialedString { get; set; }
    }
}
