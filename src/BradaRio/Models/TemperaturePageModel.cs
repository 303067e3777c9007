/*
 * Temperature data from JSON: animal and group series of time/value pairs, each with its own
 * total. The series can be aggregated with the DateTimeValue extensions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public partial class TemperaturePageModel
    {
        [JsonProperty("totalAnimalTemperatures")]
        public int TotalAnimalTemperatures { get; set; }

        [JsonProperty("totalGroupTemperatures")]
        public int TotalGroupTemperatures { get; set; }

        [JsonProperty("animalTemperatures")]
        public List<DateTimeValue> AnimalTemperatures{ get; set; }

        [JsonProperty("groupTemperatures")]
        public List<DateTimeValue> GroupTemperatures { get; set; }
    }
}
