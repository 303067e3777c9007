/*
 * One row of the SQLite table named version, holding an integer for each string key.
 */
using System.ComponentModel;
using SQLite;

namespace BradaRio.Models
{
    [Table("version"), Localizable(false)]
    public class VersionModel
    {
        [PrimaryKey]
        public string Key { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// Parameterless constructor, which sqlite-net needs to build rows when reading.
        /// </summary>
        public VersionModel()
        {
        }
    }
}
