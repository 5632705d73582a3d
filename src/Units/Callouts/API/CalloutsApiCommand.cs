/*
 * Defines named callouts API commands as static read-only instances, each pairing an integer with
 * a lowercase underscore-separated string, both handed to the TypesafeEnum base. Callers refer to
 * these shared fields instead of raw strings or numbers.
 */
namespace welbeTra.Core.Units.Callouts.API
{
    using welbeTra.Core.Common.Network.Rest.Enums;

    internal class CalloutsApiCommand : TypesafeEnum
    {
        /// <summary>
        /// The constructor is public, so code outside this class can create commands beyond the
        /// listed ones.
        /// </summary>
        public CalloutsApiCommand(int value, string name)
            : base(value, name)
        {
        }

        // REQUESTS
        public static readonly CalloutsApiCommand GetUpdatedCallouts = new
            CalloutsApiCommand(1, "get_updated_callouts");

        /// <summary>
        /// Each string is the field name in lowercase, with underscores between words.
        /// </summary>
        public static readonly CalloutsApiCommand GetCallouts = new
            CalloutsApiCommand(2, "get_callouts");

        public static readonly CalloutsApiCommand GetCallout = new
            CalloutsApiCommand(3, "get_callout");

        public static readonly CalloutsApiCommand AddCallout = new
            CalloutsApiCommand(4, "add_callout");

        public static readonly CalloutsApiCommand EditCallout = new
            CalloutsApiCommand(5, "edit_callout");

        public static readonly CalloutsApiCommand UpdateCallout = new
            CalloutsApiCommand(5, "update_callout");

        public static readonly CalloutsApiCommand EditCalloutResponsibleAndDate = new
            CalloutsApiCommand(6, "edit_callout_responsible_and_date");

        public static readonly CalloutsApiCommand RefundCallout = new
            CalloutsApiCommand(7, "refund_callout");

        /// <summary>
        /// DeleteCallout holds the highest value here, 8.
        /// </summary>
        public static readonly CalloutsApiCommand DeleteCallout = new
            CalloutsApiCommand(8, "delete_callout");
    }
}
