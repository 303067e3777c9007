/*
 * A JSON page of behaviour samples: a total plus entries that each split one timestamp into
 * ruminating, eating, not active, active and highly active values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public partial class BehaviourPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>
        /// Total arrives separately from the list and is not checked against its length.
        /// </summary>
        [JsonProperty("behaviour")]
        public List<BehaviourModel> Behaviour{ get; set; }
    }

    [Localizable(false)]
    public class BehaviourModel
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }

        [JsonProperty("ruminating")]
        public double Ruminating { get; set; }

        [JsonProperty("eating")]
        public double Eating { get; set; }

        [JsonProperty("notActive")]
        public double NotActive { get; set; }

        [JsonProperty("active")]
        public double Active { get; set; }

        [JsonProperty("highActive")]
        public double HighActive { get; set; }
    }
}
