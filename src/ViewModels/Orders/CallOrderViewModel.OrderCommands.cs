using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Helpers;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel : BaseViewModel
    {
        #region Commands

        /// <summary>
        /// Validation runs in a fixed order and stops at the first failure, so the user sees one
        /// alert at a time. Patient checks come before the email check because that check
        /// dereferences SelectedPatient.
        /// </summary>
        public MvxCommand SaveOrderCalloutCommand => new MvxCommand(async () =>
        {
            if (ItemsSource == null || !ItemsSource.Any())
            {
                await AsyncAlertFromResources("AddAtLeastOneOrderToCallout");
                return;
            }

            if (ItemsSource.FirstOrDefault(x => x.SelectedPatient == null) != null)
            {
                await AsyncAlertFromResources("NoPatientInCalloutOrderString");
                return;
            }

            // Reached only when every order has a patient, so SelectedPatient is not null here. An
            // empty email is allowed; only a non-empty one must be valid.
            if (ItemsSource.FirstOrDefault(x => !string.IsNullOrEmpty(x.SelectedPatient.Email) && !x.SelectedPatient.Email.IsValidEmail()) != null)
            {
                await AsyncAlertFromResources("Order.InvalidEmail.Error");
                return;
            }

            if (SelectedResponsibleUser is null)
            {
                await AsyncAlertFromResources("ResponsibleUserNotSelectedString");
                return;
            }

            if (SelectedAddress is null)
            {
                await AsyncAlertFromResources("AddressNotSelectedString");
                return;
            }

            if (!SelectedDate.HasValue)
            {
                await AsyncAlertFromResources("SelectDateString");
                return;
            }

            // The time must be at least one minute ahead. A 30-second gap gives 0.5 minutes and is
            // rejected, as is any past time.
            if ((SelectedDate.Value - DateTime.Now).TotalMinutes < 1)
            {
                await AsyncAlertFromResources("CannotCreateCalloutInCurrentHour");
                return;
            }

            // Check if the selected nurce is free this particular hour
            if (SelectedResponsibleUser != null && SelectedDate.HasValue)
            {
                // Asked only after the date and nurse checks pass, so the server sees a real nurse
                // id and a future time.
                var workSchedule = await _scheduleOperationService.CheckNurceWorkSchedule(SelectedResponsibleUser.Id, SelectedDate.Value);
                
                if (!workSchedule)
                {
                    await AsyncAlertFromResources("NurceBusyAtThisMomentString");

                    return;
                }
            }

            // If there is at least one order which is still loading data then the app should ask if the user wants to cancel the preanalytics loading
            if (ItemsSource?.FirstOrDefault(x => x.PreanalyticsLoadingState == PreanalyticsLoadingState.Loading || x.PreanalyticsLoadingState == PreanalyticsLoadingState.Error) != null)
            {
                // Saving with orders still loading or failed needs explicit consent. Declining
                // aborts before anything is sent.
                if (!await UserInteractionService.ConfirmAsync(GetText("Order.PreanalyticsLoadConfirm"), null, GetText("YesButtonText"), GetText("NoButtonText")))
                {
                    return;
                }
            }

            // The callout is sent with its orders and saved locally; the screen closes on success.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                await CreateCallout();
            });
        });

        /// <summary>
        /// The confirmation comes first, so even an unsaved callout asks before closing.
        /// </summary>
        public MvxCommand DeleteCommand => new MvxCommand(async () =>
        {
            if (!await UserInteractionService.ConfirmAsync(GetText("SureToDeleteCalloutString")))
            {
                return;
            }

            // If operation is Create and delete was requested
            // Just close this view
            if (_operation == Operation.Create)
            {
                // A callout being created has no server record, so closing the view discards it.
                await NavigationService.Close(this);
                return;
            }

            // This relies on the enum order: any status ranked after Scheduled is treated as started
            // or finished.
            if (Status > CalloutStatusEnum.Scheduled)
            {
                // Cannot delete IB in progress or complete
                await AsyncAlertFromResources("CannotDeleteCompletedOrInProgressCallout");
                return;
            }

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var res = await _calloutOperationService.DeleteCallout(_id);

                if (!res.OperationSucceeded)
                {
                    // res.Result is used as the resource key for the alert text.
                    await AsyncAlertFromResources(res.Result);
                    return;
                }

                // The view closes only after the server confirms the delete.
                await NavigationService.Close(this);
            });
        });

        /// <summary>
        /// Despite the name, this adds the material's service to the selected order.
        /// </summary>
        public MvxCommand<DepartmentOrderServiceMaterialView> RemoveOrderServiceMaterialCommand => new MvxCommand<DepartmentOrderServiceMaterialView>(async item =>
        {
            if (SelectedTab == null)
            {
                await AsyncAlertFromResources(GetText("OrderNotSelectedToAddServicesString"));
                return;
            }

            // Add the service of the given material to the selected order
            await SelectedTab.AddServiceToOrder(item);
        });
        #endregion
    }
}
