/*
 * One page of alerts from a paged JSON response, with the overall total, page number, page size
 * and an expiration period.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class AlertPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("expirationPeriod")]
        public int ExpirationPeriod { get; set; }

        /// <summary>
        /// Holds the alerts on this page only; Total counts all pages.
        /// </summary>
        [JsonProperty("alerts")]
        public List<AlertModel> Alerts { get; set; }
    }
}
