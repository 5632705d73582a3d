/*
 * Builds the header dictionary for authenticated requests from either a JWToken or a raw token
 * string, putting the token under the SettingUriData.SecureHeader key. In both overloads a missing
 * or empty token gives an empty dictionary instead of an exception.
 */
using welbeTra.Core.Common.Network.Rest.Models;
using welbeTra.Core.Settings;
using System;
using System.Collections.Generic;


namespace welbeTra.Core.Common.Network.Rest.Extensions
{
    internal static class ServerHeaderExtensions
    {
        public static Dictionary<string, string> GetServerHeaders(this JWToken token)
        {
            var headers = new Dictionary<string, string>();
            // Every exception in this block is caught below, so a null JWToken, a null token
            // string or an empty token string all return the empty dictionary. The caller only
            // notices that the header is absent.
            try
            {
                if(string.IsNullOrEmpty(token.Token))
                    throw new Exception("token is empty");
                headers.Add(SettingUriData.SecureHeader, token.Token);
            }
            catch (Exception)
            {

            }
            return headers;
        }

        public static Dictionary<string, string> GetServerHeaders(this string token)
        {
            var headers = new Dictionary<string, string>();
            try
            {
                if (string.IsNullOrEmpty(token))
                    throw new Exception("token is empty");
                headers.Add(SettingUriData.SecureHeader, token);
            }
            catch (Exception)
            {

            }
            return headers;
        }
    }
}
