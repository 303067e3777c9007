/*
 * Describes a command in JSON. CommandId, StartAt and ConfirmedAt are nullable, so absent keys
 * stay null; Error and Reason are plain strings.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class FmcCommandModel
    {
        [JsonProperty("commandId")]
        public int? CommandId { get; set; }

        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty("startAt")]
        public DateTime? StartAt { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        /// <summary>
        /// Null until the JSON carries a confirmedAt value.
        /// </summary>
        [JsonProperty("confirmedAt")]
        public DateTime? ConfirmedAt { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
