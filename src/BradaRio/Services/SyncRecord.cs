/*
 * Stores animals and groups in one SQLite table, keyed by an id with a kind prefix, with the whole
 * model kept as JSON.
 */
using BradaRio.Models;
using Newtonsoft.Json;
using SQLite;

namespace BradaRio.Services
{
    // One downloaded animal or group, kept as its JSON.
    [Table("records")]
    public class SyncRecord
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Kind { get; set; }
        public string Json { get; set; }

        /// <summary>
        /// The prefix keeps ids apart across kinds. Animal 12 becomes "animal:12" and group 12
        /// becomes "group:12", so both fit the one primary key.
        /// </summary>
        public static SyncRecord Of(AnimalModel a) => new SyncRecord { Key = "animal:" + a.IdAnimal, Kind = "animal", Json = JsonConvert.SerializeObject(a) };
        public static SyncRecord Of(GroupModel g) => new SyncRecord { Key = "group:" + g.Id, Kind = "group", Json = JsonConvert.SerializeObject(g) };
    }
}
