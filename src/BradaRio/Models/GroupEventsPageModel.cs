/*
 * One page of group events from JSON, with a reported total.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class GroupEventsPageModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("groupEvents")]
        public List<GroupEventModel> GroupEvents { get; set; }

        /// <summary>
        /// Builds a new instance on each read, with Total zero and an empty, non-null list.
        /// </summary>
        public static GroupEventsPageModel EmptyModel => new GroupEventsPageModel { GroupEvents = new List<GroupEventModel>() };
    }
}
