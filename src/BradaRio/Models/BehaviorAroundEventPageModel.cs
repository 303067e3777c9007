/*
 * Wraps a JSON list of per-day behavior records around an event, together with its Total count.
 */
namespace BradaRio.Models
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Newtonsoft.Json;

    [Localizable(false)]
    public class BehaviorAroundEventPageModel
    {
        [JsonProperty("total")]
        public int Total { set; get; }

        [JsonProperty("behaviorsAroundEvent")]
        public List<BehaviorAroundEventModel> BehaviorsAroundEvent { set; get; }
    }
}
