/*
 * Status part of a server reply: a numeric code and a message, where an empty message is replaced
 * by a default error key.
 */
using Newtonsoft.Json;
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public class ServerStatus
    {
        [JsonProperty(PropertyName = "code")]
        public long Code { get; set; }

        private string _defaultErrorKey = "internet_or_server_error";
        private string _message;

        [JsonProperty(PropertyName = "message")]
        public string Message
        {
            // The getter never returns an empty string: null or "" gives internet_or_server_error,
            // so callers can pass the result on as a message key.
            get { return string.IsNullOrEmpty(_message) ? _defaultErrorKey : _message; }
            set { _message = value;  }
        }

        public ServerStatus()
        {
            Message = string.Empty;
        }

        public ResponseStatus GetStatusCodeErrorPart
        {
            // Code is narrowed to int and then cast to ResponseStatus; numbers without a named
            // member still produce a ResponseStatus value.
            get { return (ResponseStatus)(int)Code; }
        }
    }
}
