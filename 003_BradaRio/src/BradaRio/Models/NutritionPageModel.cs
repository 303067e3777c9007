using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class NutritionPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("numberOfCowsInGroup")]
        public int NumberOfCowsInGroup { get; set; }

        [JsonProperty("groupOverviews")]
        public List<GroupOverview> Overview { get; set; }
    }
}
