/*
 * Converts callout models into CalloutEntity rows, taking GetCallout from server replies and
 * SetCallout from outgoing writes. Both paths copy the same scalar fields one to one and keep only
 * the address id. Order ids, orders, service ids and the Deleted flag are left out of the entity.
 * The list versions return an empty list for null or empty input, and the lists they return never
 * contain nulls.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Models;

namespace welbeTra.Core.Units.Callouts.Mappers
{
	public static class CalloutMapper
	{
		/// <summary>
		/// Returns null for a null model. Otherwise it copies field by field, and a null Address
		/// yields a null AddressId instead of throwing.
		/// </summary>
		public static CalloutEntity ToEntity(this GetCallout getCallout)
		{
			if (getCallout == null)
				return null;

			return new CalloutEntity
			{
				Id = getCallout.Id,
				DepartmentId = getCallout.DepartmentId,
				CreatorId = getCallout.CreatorId,
				ResponsibleUserId = getCallout.ResponsibleUserId,
				Status = getCallout.Status,
				CityId = getCallout.CityId,
				CalloutExecutionTime = getCallout.CalloutExecutionTime,
			    SheduledDateTime = getCallout.SheduledDateTime,
				CreationDateTime = getCallout.CreationDateTime,
				ExecutionDateTime = getCallout.ExecutionDateTime,
			    AddressId = getCallout?.Address?.Id,
				OrdersTotalAmount = getCallout.OrdersTotalAmount,
				ServicesTotalAmount = getCallout.ServicesTotalAmount,
				TotalAmount = getCallout.TotalAmount,
				Updated = getCallout.Updated,
				Refunded = getCallout.Refunded,
				CreatorFullName = getCallout.CreatorFullName,
			};
		}

		/// <summary>
		/// Always returns a new list, never null. A null element maps to null through the extension
		/// call and is dropped by the Where filter, so input of two models with one null gives one
		/// entity.
		/// </summary>
		public static List<CalloutEntity> ToEntities(this IEnumerable<GetCallout> callouts)
		{
			var result = new List<CalloutEntity>();

			if (callouts == null || !callouts.Any())
				return result;

			result.AddRange(callouts.Select(x => x.ToEntity()).Where(x => x != null));

			return result;
		}

		/// <summary>
		/// Uses the same field list and null handling as ToEntity, read from SetCallout instead.
		/// </summary>
		public static CalloutEntity ToEntityFromSetCallout(this SetCallout setCallout)
		{
			if (setCallout == null)
				return null;

			return new CalloutEntity
			{
				Id = setCallout.Id,
				DepartmentId = setCallout.DepartmentId,
				CreatorId = setCallout.CreatorId,
				ResponsibleUserId = setCallout.ResponsibleUserId,
				Status = setCallout.Status,
				CityId = setCallout.CityId,
				CalloutExecutionTime = setCallout.CalloutExecutionTime,
				SheduledDateTime = setCallout.SheduledDateTime,
				CreationDateTime = setCallout.CreationDateTime,
				ExecutionDateTime = setCallout.ExecutionDateTime,
				AddressId = setCallout?.Address?.Id,
				OrdersTotalAmount = setCallout.OrdersTotalAmount,
				ServicesTotalAmount = setCallout.ServicesTotalAmount,
				TotalAmount = setCallout.TotalAmount,
				Updated = setCallout.Updated,
				Refunded = setCallout.Refunded,
				CreatorFullName = setCallout.CreatorFullName,
			};
		}

		/// <summary>
		/// Follows the same empty-list and null-dropping rules as ToEntities, applied to SetCallout
		/// input.
		/// </summary>
		public static List<CalloutEntity> ToEntitiesFromSetCallout(this IEnumerable<SetCallout> callouts)
		{
			var result = new List<CalloutEntity>();

			if (callouts == null || !callouts.Any())
				return result;

			result.AddRange(callouts.Select(x => x.ToEntityFromSetCallout()).Where(x => x != null));

			return result;
		}
	}
}
