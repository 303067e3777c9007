/*
 * Device status from JSON: the last communication time, the date and source of the cow data, and
 * the nested device details. Either timestamp may be null.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class DevicePageModel
    {
        [JsonProperty("lastCommunication")]
        public DateTime? LastCommunication { get; set; }

        [JsonProperty("cowDataDate")]
        public DateTime? CowDataDate { get; set; }

        [JsonProperty("cowDataSource")]
        public string CowDataSource { get; set; }

        [JsonProperty("devicesDto")]
        public DeviceDtoModel DevicesDto { get; set; }
    }
}
