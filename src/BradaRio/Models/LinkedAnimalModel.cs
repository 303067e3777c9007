/*
 * An animal linked to a device by MAC address, read from JSON.
 */
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class LinkedAnimalModel
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Nullable, so a missing or null animalNr stays null instead of zero.
        /// </summary>
        [JsonProperty("animalNr")]
        public int? AnimalNr { get; set; }

        [JsonProperty("animalStatus")]
        public int AnimalStatus { get; set; }

        [JsonProperty("regNr")]
        public string RegNr { get; set; }

        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
    }
}
