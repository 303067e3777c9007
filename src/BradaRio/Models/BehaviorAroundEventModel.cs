/*
 * Carries behavior values for one day relative to an event. Each record is read from JSON with a
 * day offset, one number per behavior category and a feed factor.
 */
namespace BradaRio.Models
{
    using System.ComponentModel;
    using Newtonsoft.Json;

    [Localizable(false)]
    public class BehaviorAroundEventModel
    {
        /// <summary>
        /// 24 * 60 = 1440. This is a fixed constant, unlike EventCount, which is static but
        /// settable and so is shared by every caller.
        /// </summary>
        public const int MinutesPerDay = 24 * 60;

        // Days shown on each side of the event.
        public static int EventCount { get; set; } = 7;

        [JsonProperty("daysAfterEvent")]
        public int DaysAfterEvent { set; get; }

        [JsonProperty("ruminating")]
        public double Ruminating { set; get; }

        [JsonProperty("eating")]
        public double Eating { set; get; }

        [JsonProperty("notActive")]
        public double NotActive { set; get; }

        [JsonProperty("active")]
        public double Active { set; get; }

        [JsonProperty("highActive")]
        public double HighActive { set; get; }
        
        [JsonProperty("feedfactor")]
        public double Feedfactor { set; get; }
    }
}
