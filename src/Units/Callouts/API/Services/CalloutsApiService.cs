/*
 * Sends each callout operation as a POST through the injected private REST service. Each method
 * either passes the caller's request DTO or builds one, names the server command from
 * CalloutsApiCommand, and returns TryPostAsync's task unawaited. Whatever that call reports comes
 * back unchanged inside the TryApiResult. The class holds no state besides that service, so its
 * methods can be called in any order.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Callouts.API.Abstractions;
using welbeTra.Core.Units.Callouts.DTO;
using welbeTra.Core.Units.Callouts.Models;

namespace welbeTra.Core.Units.Callouts.API.Services
{
    public class CalloutsApiService : ICalloutsApiService
    {
        /// <summary>
        /// This is the only dependency. Every method forwards to its TryPostAsync with the same
        /// second argument and an empty last argument.
        /// </summary>
        private readonly IPrivateRestApiService _privateRestApiService;

        public CalloutsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Posts the caller's SetCallout unchanged under the AddCallout command. The reply carries
        /// the new id plus the server's updated value.
        /// </summary>
        public Task<TryApiResult<AddCalloutResponse>> AddCallout(SetCallout setCallout)
        {
            return _privateRestApiService.TryPostAsync<SetCallout, AddCalloutResponse>
            (setCallout, 404.ToString(),
                CalloutsApiCommand.AddCallout.Name, "");
        }

        /// <summary>
        /// Posts the same SetCallout shape as AddCallout, but under the EditCallout command, and
        /// only the updated value comes back.
        /// </summary>
        public Task<TryApiResult<EditCalloutResponse>> EditCallout(SetCallout setCallout)
        {
            return _privateRestApiService.TryPostAsync<SetCallout, EditCalloutResponse>
           (setCallout, 404.ToString(),
               CalloutsApiCommand.EditCallout.Name, "");
        }

        public Task<TryApiResult<GetCalloutResponse>> GetCallout(GetCalloutData getCalloutData)
        {
            return _privateRestApiService.TryPostAsync<GetCalloutData, GetCalloutResponse>
            (getCalloutData, 404.ToString(),
                CalloutsApiCommand.GetCallout.Name, "");
        }

        /// <summary>
        /// Wraps the timestamp in GetCalloutsData, which also sets count from
        /// AppSettings.DefaultPageSize, then delegates to the DTO overload below.
        /// </summary>
        public Task<TryApiResult<GetCalloutsResponse>> GetCallouts(long timestamp)
        {
            return GetCallouts(new GetCalloutsData(timestamp));
        }

        /// <summary>
        /// Builds the same request as GetCallouts(long), so it sends the same last_updated_after
        /// and count fields, but under the GetUpdatedCallouts command.
        /// </summary>
        public Task<TryApiResult<GetCalloutsResponse>> GetUpdatedCallouts(long timestamp)
        {
            return _privateRestApiService.TryPostAsync<GetCalloutsData, GetCalloutsResponse>
            (new GetCalloutsData(timestamp), 404.ToString(),
                CalloutsApiCommand.GetUpdatedCallouts.Name, "");
        }

        public Task<TryApiResult<GetCalloutsResponse>> GetCallouts(GetCalloutsData getCalloutsData)
        {
            return _privateRestApiService.TryPostAsync<GetCalloutsData, GetCalloutsResponse>
            (getCalloutsData, 404.ToString(),
                CalloutsApiCommand.GetCallouts.Name, "");
        }

        /// <summary>
        /// Assembles the request body from the three arguments, and scheduledDateTime is sent
        /// exactly as given.
        /// </summary>
        public Task<TryApiResult<EditCalloutResponsibleAndDateResponse>> EditCalloutResponsibleAndDate(string calloutId,
	        string responsibleId, DateTime scheduledDateTime)
        {
            return _privateRestApiService.TryPostAsync<EditCalloutResponsibleAndDateData, EditCalloutResponsibleAndDateResponse>
                    (new EditCalloutResponsibleAndDateData() {  CalloutId = calloutId, ResponsibleUserId = responsibleId, ScheduledDateTime = scheduledDateTime },
                        404.ToString(),
                        CalloutsApiCommand.EditCalloutResponsibleAndDate.Name, "");
        }

        /// <summary>
        /// Refund and delete both reuse EditCalloutResponse, so callers read only the updated
        /// value.
        /// </summary>
        public Task<TryApiResult<EditCalloutResponse>> RefundCallout(RefundCalloutData refundCalloutData)
        {
            return _privateRestApiService.TryPostAsync<RefundCalloutData, EditCalloutResponse>
            (refundCalloutData, 404.ToString(),
                CalloutsApiCommand.RefundCallout.Name, "");
        }

        /// <summary>
        /// Only the id is sent, wrapped by DeleteCalloutData under the id key.
        /// </summary>
        public Task<TryApiResult<EditCalloutResponse>> DeleteCallout(string calloutId)
        {
            return _privateRestApiService.TryPostAsync<DeleteCalloutData, EditCalloutResponse>
	            (new DeleteCalloutData(calloutId), 404.ToString(),
		            CalloutsApiCommand.DeleteCallout.Name, "");
        }
    }
}
