/*
 * Holds one cow event, read from JSON and stored with SQLite. The two Ignore properties are
 * computed display text and get no table columns.
 */
using System;
using System.ComponentModel;
using BradaRio.Enums;
using BradaRio.Extensions;
using BradaRio.JsonConverters;
using Newtonsoft.Json;
using SQLite;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class CowEventModel
    {
        /// <summary>
        /// Read and written with LocalDateTimeConverter instead of the default DateTime handling.
        /// </summary>
        [JsonProperty("date"), JsonConverter(typeof(LocalDateTimeConverter))]
        public DateTime Date { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("result")]
        public CowEventResult? Result { get; set; }

        [JsonProperty("remark")]
        public string Remark { get; set; }

        [JsonProperty("sireName")]
        public string SireName { get; set; }

        /// <summary>
        /// Parses Name as a CowEvent, ignoring case, and returns that member's Description; an
        /// unparsable name, or a member without a description, returns Name unchanged.
        /// </summary>
        [Ignore]
        public string NameDescription => Enum.TryParse<CowEvent>(Name, true, out var cowEvent) ? cowEvent.GetAttribute<DescriptionAttribute>()?.Description ?? Name : Name;

        /// <summary>
        /// Null when Result is null or its member has no Description attribute.
        /// </summary>
        [Ignore]
        public string ResultDescription => Result?.GetAttribute<DescriptionAttribute>()?.Description;
    }
}
