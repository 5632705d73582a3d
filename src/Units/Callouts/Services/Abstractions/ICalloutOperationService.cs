/*
 * Contract for changing callouts, where every operation returns a Task of TryResult holding a
 * string. Create and update take the same three arguments: the callout data, its order completions
 * and the selected address. The other three operations act on one existing callout, which they
 * find by its string id.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Addresses.Models;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Orders.Models;
using System.Collections.Generic;
using System;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutOperationService
    {
        /// <summary>
        /// Созадние выезда
        /// </summary>
        Task<TryResult<string>> CreateCallout(SetCallout callout, IEnumerable<OrderCompletionPOCO> orders, AddressPOCO selectedAddress);

        /// <summary>
        /// Обновление выезда
        /// </summary>
        Task<TryResult<string>> UpdateCallout(SetCallout callout, IEnumerable<OrderCompletionPOCO> orders, AddressPOCO selectedAddress);

        /// <summary>
        /// Изменение ответственного и даты расчета выезда
        /// </summary>
        Task<TryResult<string>> EditCalloutResponsibleAndDate(string calloutId, string responsbileId, DateTime scheduledDateTime);

        /// <summary>
        /// Возврат выезда
        /// </summary>
        Task<TryResult<string>> RefundCallout(string id, string cashboxId);

        /// <summary>
        /// Удаление выезда
        /// </summary>
        Task<TryResult<string>> DeleteCallout(string id);
    }
}
