/*
 * One dated group event; unlike CowEventModel, Date uses Newtonsoft.Json's default DateTime
 * handling.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class GroupEventModel
    {
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("event")]
        public string Event { get; set; }
    }
}
