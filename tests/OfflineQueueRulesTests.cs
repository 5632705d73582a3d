using welbeTra.Core.Units.OfflineData.Factories;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The offline queue is replayed in priority order: what others depend on goes first (job A7).
    /// </summary>
    public class OfflineQueueRulesTests
    {
        [Fact]
        public void Commands_that_others_depend_on_are_replayed_first()
        {
            int P(string command) => OfflineCommandProirityFactory.GetOfflineComandPriority(command);

            Assert.True(P("save_patient") < P("save_order"));
            Assert.True(P("add_payment") < P("proceed_order"));
            Assert.True(P("save_order") < P("add_order_refund"));
            Assert.True(P("add_order_refund") < P("add_callout_order_refund"));
        }
    }
}
