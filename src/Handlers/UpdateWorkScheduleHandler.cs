/*
 * Turns a socket message into a day work schedule change and forwards it to the internal
 * notification hub, without writing anything to local storage.
 */
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using welbeTra.Core.Units.Users.API.Abstractions;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;

namespace welbeTra.Core.Handlers
{
    internal class UpdateWorkScheduleHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
			DayWorkSheduleData dayWorkSheduleData = ((JToken)messageData.Data).ToObject<DayWorkSheduleData>();
			// Payloads that deserialize to null or lack a UserId are dropped without notifying
			// anyone.
			if (dayWorkSheduleData?.UserId != null)
			{
				var internalNotificationHubService = Mvx.Resolve<IInternalNotificationHubService>();

				internalNotificationHubService.DayScheduleChanged(dayWorkSheduleData);
			}
        }
    }
}
