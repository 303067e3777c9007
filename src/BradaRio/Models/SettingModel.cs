/*
 * One setting from a JSON response: a type name and a numeric value.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class SettingModel
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("value")]
        public double Value { get; set; }
    }
}
