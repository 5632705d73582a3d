/*
 * Handles three jobs of the call-order screen: it checks whether an order may be refunded and
 * opens the refund screen, keeps the patient address list and selection in step with a patient
 * change, and loads the start and end times for the chosen department, city and date. The methods
 * are async void, so callers cannot await them. They share the view model's PatientAddresses,
 * SelectedAddress, StartDate and EndDate.
 */
using System;
using System.Linq;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Orders
{
    public partial class CallOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// The checks run in order and the first match shows its alert and stops, so a saved order
        /// that is also a repeat order gets only the saved-order alert. Only an order that passes
        /// all four checks reaches navigation.
        /// </summary>
        private async void CheckForOrderRefund(string orderId)
        {
            var currentOrder = await _orderCacheService.GetOrder(orderId);

            if (currentOrder.Status == OrderStatuses.SavedOrder)
            {
                await AsyncAlertFromResources("CantRefundSavedOrder", "");
            }
            else if (currentOrder.Status == OrderStatuses.BarcodeFix)
            {
                await AsyncAlertFromResources("CantRefundBarcodeFixOrder", "");
            }
            else if (currentOrder.OrderType == OrderTypes.Repeat)
            {
                // The order barcode is inserted into the localized message text.
                await AsyncAlertFromResources(string.Format(GetText("CantRefundOrderRepeatString"), currentOrder.Barcode), "");
            }
            else if (currentOrder.RefundType == OrderRefundType.Full)
            {
                await AsyncAlertFromResources(string.Format(GetText("CantRefundRefundedOrderString"), currentOrder.Barcode), "");
            }
            else
            {
                // Opens the refund screen in create mode for this order's id.
                await NavigationService.Navigate<OrderRefundViewModel, ViewModelParameter>(
                    new ViewModelParameter(
                    new ViewModelOperationParameter
                    {
                        Id = currentOrder.Id,
                        Operation = Operation.Create,
                    }));
            }
        }

        private async void SetAddresses(string oldPatientId, string newPatientId)
        {
            // Captured before any removal so the code can tell whether the previous selection is
            // still in the list.
            var initialAddressId = SelectedAddress?.Id;

            if (!string.IsNullOrEmpty(oldPatientId) && oldPatientId != newPatientId)
            {
                // Runs only on a real patient change and removes every address of the old patient
                // by id.
                PatientAddresses.Remove(PatientAddresses.Where(x => x.PatientId == oldPatientId).Select(x => x.Id).ToList());

                // The selected address belonged to the old patient, so it is forgotten and a new
                // one gets picked below.
                if (initialAddressId != null && PatientAddresses.All(x => x.Id != initialAddressId))
                {
                    initialAddressId = null;
                }
            }

            if (!string.IsNullOrEmpty(newPatientId))
            {
                var patientAddresses = await _addressCacheService.GetPatientAddressViews(newPatientId);

                // A null or empty result leaves the list unchanged.
                if (patientAddresses != null && patientAddresses.Any())
                {
                    PatientAddresses.HandleRange(patientAddresses);
                }

                // A surviving selection is kept. Otherwise the first address is selected, or null
                // if the list is empty.
                if (string.IsNullOrEmpty(initialAddressId))
                {
                    SelectedAddress = PatientAddresses.FirstOrDefault();
                }
            }
        }

        private async void SetWorkScheduleTimes(DateTime? value)
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // Without a date, city and department nothing is fetched, and the current times
                // stay as they are.
                if (value.HasValue && SelectedCity != null && SelectedDepartment != null)
                {
                    var schedule = await _scheduleOperationService.GetUserSchedeules(
                        SelectedDepartment.Id,
                        SelectedCity.Id,
                        value.Value);

                    // A failed lookup clears both times so that times from an earlier date do not
                    // remain.
                    if (!schedule.OperationSucceeded)
                    {
                        StartDate = null;
                        EndDate = null;
                        return;
                    }

                    StartDate = schedule.Result.StartTime;
                    EndDate = schedule.Result.EndTime;
                }
            });
        }
    }
}
