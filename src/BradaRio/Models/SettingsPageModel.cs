/*
 * The JSON root of the settings response: a total and the list of categories.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class SettingsPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("categories")]
        public List<SettingsCategoryModel> Categories { get; set; }
    }
}
