/*
 * Callout API calls: fetch by timestamp or by filter data, fetch one, add, edit, change
 * responsible and scheduled date, refund, and delete by id. GetCallouts and GetUpdatedCallouts
 * both take a long timestamp and return GetCalloutsResponse. Add and edit share SetCallout, while
 * edit, refund and delete all return EditCalloutResponse.
 */
namespace welbeTra.Core.Units.Callouts.API.Abstractions
{
	using System;
	using System.Threading.Tasks;
	using Common.Models;
	using DTO;
	using Models;

	public interface ICalloutsApiService
	{
		Task<TryApiResult<GetCalloutsResponse>> GetCallouts(long timestamp);
		Task<TryApiResult<GetCalloutsResponse>> GetCallouts(GetCalloutsData getCalloutsData);
		Task<TryApiResult<GetCalloutResponse>> GetCallout(GetCalloutData getCalloutData);
		Task<TryApiResult<AddCalloutResponse>> AddCallout(SetCallout setCallout);
		Task<TryApiResult<EditCalloutResponse>> EditCallout(SetCallout setCallout);
		Task<TryApiResult<GetCalloutsResponse>> GetUpdatedCallouts(long timestamp);
		Task<TryApiResult<EditCalloutResponsibleAndDateResponse>> EditCalloutResponsibleAndDate(string calloutId, string responsibleId, DateTime scheduledDateTime);
		Task<TryApiResult<EditCalloutResponse>> RefundCallout(RefundCalloutData refundCalloutData);
		Task<TryApiResult<EditCalloutResponse>> DeleteCallout(string calloutId);
	}
}
