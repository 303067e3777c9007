/*
 * JSON shape of one time point in a group's behaviour summary. It maps the server's camelCase
 * fields to the time plus ruminating, eating, inactive, active, highly active and feed factor
 * values, all as doubles.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace BradaRio.Models;

[LocalizableAttribute(false)]
public class GroupOverview
{
    [JsonProperty("time")]
    public System.DateTime Time { get; set; }
    [JsonProperty("ruminating")]
    public double Ruminating { get; set; }
    [JsonProperty("eating")]
    public double Eating { get; set; }
    [JsonProperty("notActive")]
    public double NotActive { get; set; }
    [JsonProperty("active")]
    public double Active { get; set; }
    [JsonProperty("highActive")]
    public double HighActive { get; set; }
    [JsonProperty("feedfactor")]
    public double FeedFactor { get; set; }
}
