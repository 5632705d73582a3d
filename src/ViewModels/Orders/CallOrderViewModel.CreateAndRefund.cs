/*
 * Saves a callout edited in this view model, or refunds one that is finished. CreateCallout fills
 * in missing ids and shared fields on every order in ItemsSource and on its child services, tubes
 * and questions. It then copies the building fields into SelectedAddress and packs everything into
 * a SetCallout. Depending on _operation, it sends the callout to the operation service's create or
 * update call. On failure it shows an alert and stays open; on success it closes the view. Refund
 * checks the status and the Refunded flag, asks for a cash box through CalloutRefundViewModel, and
 * sends the refund under the callout's _id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Addresses.Mappers;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Services.DbViews;
using AddressDto = welbeTra.Core.Units.Addresses.Models.Address;
using OrderDto = welbeTra.Core.Units.Orders.Models.Order;
using CalloutSetModel = welbeTra.Core.Units.Callouts.Models.SetCallout;
using OrderMapper = welbeTra.Core.Units.Orders.Mappers.OrderMapper;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Orders
{
	public partial class CallOrderViewModel : BaseViewModel
	{
		public async Task CreateCallout()
		{
			// Ids are generated here, before anything is saved, so that the order services below
			// can point their OrderId at the order's id.
			foreach (var order in ItemsSource)
			{
				if (string.IsNullOrEmpty(order.Id))
					order.Id = Guid.NewGuid().ToString();

				if (string.IsNullOrEmpty(order.CreatorId))
					order.CreatorId = _profileService.Profile?.Id;

				order.ResponsibleUserId = SelectedResponsibleUser?.Id;
				order.DepartmentId = SelectedDepartment?.Id;
				order.Status = OrderStatuses.SavedOrder;

				var selectedDate = SelectedDate;
				// A missing date is stored as 0 rather than null; otherwise the date is converted
				// to UTC milliseconds.
				order.ExecutionDateTime = selectedDate.HasValue
					? DateConvertor.DateTimeInUtcMilliseconds(selectedDate.Value)
					: 0L;

				foreach (var orderService in order.OrderServiceItemsSource)
				{
					if (string.IsNullOrEmpty(orderService.Id))
						orderService.Id = Guid.NewGuid().ToString();

					orderService.OrderId = order.Id;
				}

				if (order.PreanalyticsTubesItemsSource != null)
				{
					foreach (var tube in order.PreanalyticsTubesItemsSource)
					{
						if (string.IsNullOrEmpty(tube.Id))
							tube.Id = Guid.NewGuid().ToString();
					}
				}

				if (order.PreanalyticsQuestionsItemsSource != null)
				{
					foreach (var question in order.PreanalyticsQuestionsItemsSource)
					{
						if (string.IsNullOrEmpty(question.Id))
							question.Id = Guid.NewGuid().ToString();
					}
				}
			}

			// Select is deferred, so the DTOs are built only when Orders is enumerated, which is
			// after all the ids above are set.
			var orders = ItemsSource.Select(x=> OrderMapper.CompletionPocoToDto(x));

			// The typed building fields are written onto the address before ToDto below, so both
			// the DTO and the address object passed to the service carry them.
			if (SelectedAddress != null)
			{
				SelectedAddress.BuildingNumber = BuildingNumber;
				SelectedAddress.BuildingName = BuildingName;
				SelectedAddress.Comment = AddressComment;
			}

			// On create the Id stays null, while an update reuses _id. CreatorId prefers
			// _creatorId and falls back to the current profile's id.
			CalloutSetModel calloutSet = new CalloutSetModel
			{
				Id = _operation == Operation.Create ? null : _id,
				DepartmentId = SelectedDepartment?.Id,
				CreationDateTime = CreationDateTime,
				ResponsibleUserId = SelectedResponsibleUser?.Id,
				Status = CalloutStatusEnum.Scheduled,
				SheduledDateTime = SelectedDate,
				OrdersTotalAmount = OrderServicesAmount,
				TotalAmount = TotalAmount,
				ServicesTotalAmount = CalloutServicesPrice,
				Orders = orders,
				Address = SelectedAddress?.ToDto(),
				CreatorId = _creatorId ?? _profileService.Profile?.Id,
				CreatorFullName = UserFullName,
				CityId = SelectedCity?.Id,
				CalloutExecutionTime = SelectedCalloutLength ?? 0,
				ServiceIds = SelectedCalloutServices?.Select(x=>x.Service.ServiceId)
			};

		    if (_operation == Operation.Create)
		    {

		        var result =
		            await
		                _calloutOperationService.CreateCallout(calloutSet, ItemsSource, SelectedAddress)
		                    .ConfigureAwait(false);

		        // result.Result is used as a resource key for the alert, and returning here keeps
		        // the view open.
		        if (!result.OperationSucceeded)
		        {
		            await this.AsyncAlertFromResources(result.Result);
		            return;
		        }
		    }
            else
            {
                var result =
                    await
                        _calloutOperationService.UpdateCallout(calloutSet, ItemsSource, SelectedAddress)
                            .ConfigureAwait(false);

                if (!result.OperationSucceeded)
                {
                    await AsyncAlertFromResources(result.Result);
                    return;
                }
            }

            // Reached only after a create or update that succeeded.
            await NavigationService.Close(this);
		}

		public async Task Refund()
		{
			// A callout that is still being created returns here without any alert.
			if (_operation == Operation.Create)
			{
				return;
			}

			if (Status != CalloutStatusEnum.Finished)
			{
				await AsyncAlertFromResources("CannotRefundNotFinishedCalloutString");
				return;
			}

			if (Refunded)
			{
				await AsyncAlertFromResources("CalloutAlreadyRefunded");
				return;
			}

			// Waits for CalloutRefundViewModel to close and reads its result as a serialized
			// Cashbox.
			var cashBoxResult =
                await this.NavigationService.Navigate<CalloutRefundViewModel, ViewModelResult>();

			var cashBox = cashBoxResult?.Deserialize<Cashbox>();

			// If there is no result or no cash box, no refund request is sent.
			if (cashBox == null)
				return;

			var refundResult = await _calloutOperationService.RefundCallout(_id, cashBox.Id);

			// Refunded is set only when the service reports success, and the check above then
			// stops a second refund; a failed refund shows nothing.
			if (refundResult.OperationSucceeded)
			{
				Refunded = true;
			}
		}

	}
}
