/*
 * Converts between a server request and its stored row: ToEntity copies the header fields,
 * serializes the payload to JSON and adds the priority and the current UTC time, and ToRequest
 * rebuilds the request from those columns.
 */
using Newtonsoft.Json;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.OfflineData.Entities;
using welbeTra.Core.Units.OfflineData.Factories;

namespace welbeTra.Core.Units.OfflineData.Mappers
{
    public static class OfflineRequestMapper
    {
        public static OfflineRequestEntity ToEntity(this ServerRequest serverRequest)
        {
            return new OfflineRequestEntity()
            {
                Id = serverRequest.Uuid,
                Type = serverRequest.Header.Type,
                Command = serverRequest.Header.Command,
                Version = serverRequest.Header.Version,
                Data = JsonConvert.SerializeObject(serverRequest.Data),
                Timestamp = DateConvertor.GetCurrentTimeInUtc,
                Priority = OfflineCommandProirityFactory.GetOfflineComandPriority(serverRequest.Header.Command)
            };
        }

        public static ServerRequest ToRequest(this OfflineRequestEntity entity)
        {
            // The payload is deserialized with no target type, so it comes back as a general JSON
            // object; ServerStatus, Priority and Timestamp are not carried over.
            return new ServerRequest(entity.Type, entity.Version, entity.Command, JsonConvert.DeserializeObject(entity.Data), entity.Id);
        }
    }
}
