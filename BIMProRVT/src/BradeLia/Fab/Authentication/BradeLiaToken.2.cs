/*
 * Decodes the payload of a stored JWT into user data plus issued-at and expiry times in Unix
 * seconds; Create returns null for empty input.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class BradeLiaToken
    {
        [JsonProperty("data")]
        public UserData UserData { get; set; }

        [JsonProperty("iat")]
        public int? IssuedAt { get; set; }

        [JsonProperty("exp")]
        public long? Expiration { get; set; }

        /// <summary>
        /// Requires Expiration to have a value; Value throws when exp was absent.
        /// </summary>
        internal bool IsExpired() => DateTimeOffset.FromUnixTimeSeconds(Expiration.Value) < DateTimeOffset.UtcNow;

        internal static BradeLiaToken Create(string input) => string.IsNullOrEmpty(input) ? null : DeSerializeFromJson(readToken(input));

        public void UpdateExpirationDate() => Expiration = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static BradeLiaToken DeSerializeFromJson(string json) => JsonConvert.DeserializeObject<BradeLiaToken>(json);

        internal string SerializeToJson() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// Takes the second dot-separated segment, turns base64url into standard base64 and pads to
        /// a multiple of four. For example, a 10-character payload has remainder 2 and gets "=="
        /// appended.
        /// </summary>
        private static string readToken(string jwt)
        {
            if (string.IsNullOrEmpty(jwt)) return jwt;

            var payload = jwt.Split('.')[1].Replace(" ", "+").Replace("-", "+").Replace("_", "/");
            var remainder = payload.Length % 4;
            if (remainder > 0)
                payload += new string('=', 4 - remainder);

            var bytes = Convert.FromBase64String(payload);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
