/*
 * A named group of settings from JSON, with a total and the settings list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class SettingsCategoryModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("settings")]
        public List<SettingModel> Settings { get; set; }
    }
}
