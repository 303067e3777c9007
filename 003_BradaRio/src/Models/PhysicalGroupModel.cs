using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace BradaRio.Models;

[LocalizableAttribute(false)]
[Table("physicalgroups")]
public class PhysicalGroupModel
{
    [PrimaryKey, JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    public bool IsSelected { get; set; }
}
