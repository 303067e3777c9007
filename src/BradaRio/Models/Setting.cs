/*
 * One stored setting in the SQLite "settings" table. Category and Type share the unique index
 * ListingID, so each type appears at most once per category.
 */
using SQLite;
using System.ComponentModel;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BradaRio.Models
{
    [Table("settings"), Localizable(false)]
    [DebuggerDisplay("{ToString()}")]
    public class Setting
    {
        [Unique(Name = "ListingID", Order = 1)]
        public string Category { get; set; }

        [Unique(Name = "ListingID", Order = 2)]
        public string Type { get; set; }
        
        public double Value { get; set; }
    }
}
