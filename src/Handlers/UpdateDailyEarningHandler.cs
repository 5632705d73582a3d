/*
 * Forwards a daily earning pushed over the socket to the in-app notification hub without storing
 * it; the method awaits nothing and finishes once the hub call returns.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Reports.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateDailyEarningHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var dailyEarning = ((JToken) messageData.Data).ToObject<DailyEarning>();

            // Earnings with no DepartmentId are dropped silently.
            if (dailyEarning?.DepartmentId != null)
                Mvx.Resolve<IInternalNotificationHubService>().UpdateDailyEarning(dailyEarning);
        }

        #endregion
    }
}
