/*
 * Maps a group of animals from JSON, with GroupId as an unserialized, read-only second name for
 * Id. Animals starts empty, but an explicit null in the JSON replaces it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class GroupModel
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonIgnore]
        public long GroupId => Id;

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("groupLabel")]
        public string GroupLabel { get; set; }

        [JsonProperty("animals")]
        public List<AnimalModel> Animals { get; set; } = new List<AnimalModel>();
    }
}
