/*
 * One page of physical groups from the server, holding the groups and the total count field as
 * named in the JSON.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradaRio.Models;

[LocalizableAttribute(false)]
public class PhysicalGroupPageModel
{
    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("groups")]
    public List<PhysicalGroupModel> Groups { get; set; }
}
