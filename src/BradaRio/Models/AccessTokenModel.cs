/*
 * Carries an access token response, mapping its snake_case JSON keys onto properties through
 * Newtonsoft.Json.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class AccessTokenModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Nullable, so a response without an expires key leaves this null.
        /// </summary>
        [JsonProperty("expires")]
        public System.DateTimeOffset? Expires { get; set; }
    }
}
