/*
 * One page of linkable devices from JSON, with total, page number and page size.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class LinkableDevicesDto
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        /// <summary>
        /// Left null if the JSON has no linkableDevices key.
        /// </summary>
        [JsonProperty("linkableDevices")]
        public IEnumerable<LinkableDeviceDto> LinkableDevices { get; set; }
    }
}
