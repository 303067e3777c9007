/*
 * Pairs a numeric id with a reason text in JSON.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class FmcReasonDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
