/*
 * Wraps a JWT string, decodes its payload into a dictionary without checking the signature, and
 * reads the exp claim to report whether the token can still be used.
 */
using System.Collections.Generic;
using welbeTra.Core.Common.Network.Rest.Extensions;

namespace welbeTra.Core.Common.Network.Rest.Models
{
    public class JWToken
    {
        private readonly int? _exp;

        public JWToken(string token)
        {
            Token = token;
            // Decoding happens in the constructor, so a string without exactly three dot-separated
            // parts, or with bad base64url, throws here.
            Payload = Token.DecodeToObject<Dictionary<string, object>>();
            _exp = ParseExperation(Payload);
        }

        public string Token { get; private set; }

        public Dictionary<string, object> Payload { get; private set; }

        public bool IsValid
        {
            get
            {
                // A token with no readable exp counts as valid. IsExpired adds 20 seconds to the
                // current time, so a token counts as expired 20 seconds before its exp.
                return _exp.HasValue ? !_exp.Value.IsExpired() : true;
            }
        }

        private int? ParseExperation(Dictionary<string, object> payload)
        {
            if (!payload.ContainsKey("exp") || payload["exp"] == null)
                return null;

            int exp;
            // exp is parsed from its string form: an integer JSON number works, while a value such
            // as 12345.5 or one beyond int range gives null.
            var result = int.TryParse(payload["exp"].ToString(), out exp);
            if (!result)
                return null;

            return exp;
        }

    }
}
