/*
 * One device, given by id and MAC address, as read from JSON.
 */
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class LinkableDeviceDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
    }
}
