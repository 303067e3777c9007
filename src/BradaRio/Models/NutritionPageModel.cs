using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using BradaRio.Enums;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class NutritionPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("numberOfCowsInGroup")]
        public int NumberOfCowsInGroup { get; set; }

        /// <summary>
        /// Filled from "groupOverviews".
        /// </summary>
        [JsonProperty("groupOverviews")]
        public List<GroupOverview> Overview { get; set; }

        // Cache bookkeeping: the group the page belongs to, its state and when it was last fetched.
        public GroupModel Group { get; set; }

        /// <summary>
        /// With no JsonIgnore, Group, GroupState and LastSynchronisation are serialized with the
        /// page.
        /// </summary>
        public GroupState GroupState { get; set; }

        public string LastSynchronisation { get; set; }

        /// <summary>
        /// Not serialized.
        /// </summary>
        [JsonIgnore]
        public POCOs.FarmModel Groups { get; set; }
    }
}
