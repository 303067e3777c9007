/*
 * Holds one page of animals read from JSON: the overall count in Total, the page number and page
 * size used, and the animals on that page.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public partial class AnimalPageModel
    {
        [JsonProperty("total")]
        public int Total { set; get; }

        [JsonProperty("page")]
        public int Page { set; get; }

        [JsonProperty("pageSize")]
        public int PageSize { set; get; }

        [JsonProperty("animals")]
        public List<AnimalModel> Animals { set; get; }
    }
}
