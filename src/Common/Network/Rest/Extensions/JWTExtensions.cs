using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace welbeTra.Core.Common.Network.Rest.Extensions
{
    /// <summary>
    /// Reads JWT payloads without verifying the signature, so results reflect the claims only as
    /// written.
    /// </summary>
    public static class JWTExtensions
    {
        private static byte[] Base64UrlDecode(string input)
        {
            string output = input;
            output = output
                .Replace('-', '+') // 62nd char of encoding
                .Replace('_', '/'); // 63rd char of encoding
            switch (output.Length % 4) // Pad with trailing '='s
            {
                case 0: break; // No pad chars in this case
                case 2: output += "=="; break; // Two pad chars
                case 3: output += "="; break; // One pad char
                // A remainder of 1 cannot come from any byte sequence, e.g. a 5-character segment,
                // so it is rejected.
                default:
                    throw new Exception("Illegal base64url string!");
            }
            var converted = Convert.FromBase64String(output); // Standard base64 decoder
            return converted;
        }

        private static String GetString(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Decodes token payload as JSON
        /// </summary>
        /// <param name="token">Valid JSON Web Token</param>
        /// <returns>Decoded token (as JSON)</returns>
        /// <remarks>The token is decoded without verification of the signature</remarks>
        public static string Decode(this String token)
        {
            // get second segment which is payload
            // see http://jwt.io for JWT structure documentation
            string[] segments = token.Split('.');
            // Exactly three segments are required; a token with an empty signature such as "a.b."
            // still splits into three.
            if (segments.Length != 3)
            {
                throw new ArgumentException("Token must consist from 3 delimited by dot parts");
            }
            // The payload is the middle segment; header and signature are ignored.
            string payload = segments[1];

            string payloadJson = GetString(Base64UrlDecode(payload));

            return payloadJson;
        }

        /// <summary>
        /// Decodes the token to object
        /// </summary>
        /// <param name="token"></param>
        /// <returns>object from token</returns>
        public static object DecodeToObject(this String token)
        {
            var payloadJson = token.Decode();
            // Nested objects stay Json.NET tokens inside the dictionary.
            var payloadData = JsonConvert.DeserializeObject<Dictionary<string, object>>(payloadJson);
            return payloadData;
        }

        public static T DecodeToObject<T>(this String token)
        {
            var payloadJson = token.Decode();
            var payloadData = JsonConvert.DeserializeObject<T>(payloadJson);
            return payloadData;
        }

        public static bool IsExpired(this int exp)
        {
            
            // Twenty seconds are added to the current Unix time, rounded to whole seconds, so exp
            // 1000 already counts as expired at 980.
            var currentSpan = Math.Round((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds + 20);
            return currentSpan >= exp;
        }

    }
}
