/*
 * Records an action on a command as a SQLite row with an auto-incremented local Id. Id and Synced
 * stay out of JSON, so only command, action and time are sent.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class FmcCommandActionLogModel
    {
        [JsonIgnore, PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [JsonProperty("commandId")]
        public int CommandId { get; set; }

        /// <summary>
        /// StringEnumConverter writes the action as its member name, not a number.
        /// </summary>
        [JsonProperty("action"), JsonConverter(typeof(StringEnumConverter))]
        public FmcCommandActions Action { get; set; }

        [JsonProperty("timeStamp")]
        public DateTime TimeStamp { get; set; }

        [JsonIgnore]
        public bool Synced { get; set; }
    }
}
