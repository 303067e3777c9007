/*
 * Describes devices as shared by the server's JSON and the local SQLite devices table, keyed by
 * Id. The linked animal and a parent's children are not stored in the table. DeviceDtoModel wraps
 * a list of results together with a count.
 */
using System.Collections.Generic;
using BradaRio.Enums;
using Newtonsoft.Json;
using SQLite;

namespace BradaRio.Models
{
    [Table("devices")]
    public class DeviceModel
    {
        [PrimaryKey, JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parentDeviceId")]
        public string ParentDeviceId { get; set; }

        [JsonProperty("deviceType")]
        public DeviceType DeviceType { get; set; }

        [Ignore, JsonProperty("animal")]
        public AnimalModel Animal { get; set; }
    }

    public class ParentDeviceModel : DeviceModel
    {
        /// <summary>
        /// Also excluded from JSON, so the children are filled only within the app.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<DeviceModel> Children { get; set; } = new List<DeviceModel>();
    }

    public class DeviceDtoModel
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("results")]
        public List<DeviceModel> Results { get; set; } = new List<DeviceModel>();
    }
}
