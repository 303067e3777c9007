/*
 * One page of cow events from JSON, with a total read separately from the list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class CowEventsPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("cowEvents")]
        public List<CowEventModel> CowEvents { get; set; }
    }
}
