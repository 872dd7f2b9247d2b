/*
 * Reads the payload of a JWT into a token object. Create decodes the middle, base64url-encoded
 * section of the token text and deserializes that JSON into user data, issue time and expiry, with
 * both times held as Unix seconds.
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
        /// Requires Expiration to be set, because Value throws when it is null.
        /// </summary>
        internal bool IsExpired()
        {
            return DateTimeOffset.FromUnixTimeSeconds(Expiration.Value) < DateTimeOffset.UtcNow;
        }
        
        internal static BradeLiaToken Create(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            return DeSerializeFromJson(readToken(input));
        }

        public void UpdateExpirationDate()
        {
            // Sets the expiry to the current moment in Unix seconds; only this object in memory
            // changes.
            Expiration = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static BradeLiaToken DeSerializeFromJson(string json)
        {
            return JsonConvert.DeserializeObject<BradeLiaToken>(json);
        }

        internal string SerializeToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        private static string readToken(string jwt)
        {
            if (string.IsNullOrEmpty(jwt))
            {
                return jwt;
            }

            // Takes the second dot-separated section and turns base64url into standard base64
            // characters; text with no dot throws here.
            var messageSection =
                jwt
                    .Split('.')[1]
                    .Replace(" ", "+")
                    .Replace("-", "+")
                    .Replace("_", "/");

            // Pads the section to a multiple of four: a 10-character section leaves 2, so two '='
            // are added.
            var messageSectionPaddingLength = messageSection.Length % 4;
            if (messageSectionPaddingLength > 0)
            {
                messageSection += new string('=', 4 - messageSectionPaddingLength);
            }

            byte[] sectionAsBytes = Convert.FromBase64String(messageSection);
            return Encoding.UTF8.GetString(sectionAsBytes);
        }
    }
}
