/*
 * Stores the latest heat and health alert for one animal, both as a row in the SQLite "alerts"
 * table and as a JSON shape. Properties marked Ignore are not stored. They derive display values
 * from the stored fields: the alert type, formatted value text, a multi-line health status, and
 * image file names chosen by thresholds. Animal lives only in memory and has to be set after a row
 * is loaded.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Helpers.Translations;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table("alerts")]
    public class AlertModel
    {
        /// <summary>
        /// As the primary key, AnimalId allows one alert row per animal in the table.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("animalId")]
        public int AnimalId { get; set; }
        [JsonProperty("latestAlertDateTime")]
        public DateTime? AlertDateTime { get; set; }
        [JsonProperty("latestHeatAlertDateTime")]
        public DateTime? HeatAlertDateTime { get; set; }
        [JsonProperty("latestHeatAlertDuration")]
        public int? HeatAlertDuration { get; set; }
        [JsonProperty("latestHeatAlertValue")]
        public double? HeatAlertValue { get; set; }
        [JsonProperty("latestHeatAlertMaxValue")]
        public double? HeatAlertMaxValue { get; set; }
        [JsonProperty("heatLevel")]
        public AlertLevel HeatLevel { get; set; }
        [JsonProperty("latestHealthAlertDateTime")]
        public DateTime? HealthAlertDateTime { get; set; }
        [JsonProperty("latestHealthAlertDuration")]
        public int? HealthAlertDuration { get; set; }
        [JsonProperty("healthLevel")]
        public AlertLevel HealthLevel { get; set; }
        [JsonProperty("temperatureWarning")]
        public bool TemperatureWarning { get; set; }
        [JsonProperty("recentGroupChangeInHeatAlert")]
        public bool RecentGroupChangeInHeatAlert { get; set; }
        [JsonProperty("recentGroupChangeHealthAlert")]
        public bool RecentGroupChangeHealthAlert { get; set; }
        [JsonProperty("alertInterval")]
        public int? AlertInterval { get; set; }
        /// <summary>
        /// Not persisted, so an alert read back from the table has a null Animal until one is
        /// assigned.
        /// </summary>
        [Ignore]
        public AnimalModel Animal
        {
            get => animal;
            set => animal = value;
        }

        [Ignore]
        public BradaRio.Views.AlertType AlertType =>
            HeatLevel != AlertLevel.Normal && HealthLevel != AlertLevel.Normal ? BradaRio.Views.AlertType.Any
            : HeatLevel != AlertLevel.Normal ? BradaRio.Views.AlertType.Heat
            : HealthLevel != AlertLevel.Normal ? BradaRio.Views.AlertType.Health : BradaRio.Views.AlertType.None;

        [Ignore]
        public String HeatCurrentByMaxValue
        {
            get
            {
                // Both values are shown with one decimal, for example 3.46 and 10 become "3.5" and
                // "10.0". A null value is formatted as empty text.
                return string.Format(TranslationConstants.CurrentByMax, HeatAlertValue?.ToString("0.0"),
                    HeatAlertMaxValue?.ToString("0.0"));
            }
        }
        [Ignore]
        public string HealthAlertStatusString
        {
            get
            {
                // Lines are added in a fixed order: group change, occurrence, duration,
                // temperature warning. Each is added only when its field is set.
                var status = new StringBuilder("");
                if (RecentGroupChangeHealthAlert)
                    status.AppendLine(TranslationConstants.GroupChanged);
                
                if (HealthAlertDateTime != null)
                    status.AppendLine($"{TranslationConstants.Occurred} {HealthAlertDateTime.Value.ToElapsedTimeBeforeString()}");

                if (HealthAlertDuration != null)
                    status.AppendLine($"{TranslationConstants.Duration} {TimeSpan.FromMinutes(HealthAlertDuration.Value).ToDurationString()}");
                
                if (TemperatureWarning)
                    status.AppendLine(TranslationConstants.TemperatureWarning);
                
                // Removes the newline after the last line. If nothing is set, the result is an
                // empty string.
                return status.ToString().TrimEnd('\r', '\n');
            }
        }
        [Ignore]
        public string HeatTrendImage
        {
            get
            {
                if (HeatAlertDuration == null)
                    return "trend_complete_negative.png";
                // The duration in minutes is divided as an integer, so 479 gives 7 (negative
                // image) and 480 gives 8 (positive).
                return HeatAlertDuration /60 < 8 ? "trend_complete_negative.png" : "trend_complete_positive.png";
            }
        }
        [Ignore]
        public string HealthTrendImage
        {
            get
            {
                if (HealthAlertDuration == null)
                    return "trend_complete_negative.png";
                // Same rule with a 12-hour threshold: 719 minutes shows the negative image and 720
                // the positive one.
                return HealthAlertDuration /60 < 12 ? "trend_complete_negative.png" : "trend_complete_positive.png";
            }
        }
        [Ignore]
        public string GroupChangeImage
        {
            get
            {
                // Either recent group change, heat or health, selects the positive image.
                return (RecentGroupChangeHealthAlert || RecentGroupChangeInHeatAlert)
                    ? "group_change_positive.png"
                    : "group_change_negative.png";
            }
        }

        //Backing fields
        private AnimalModel animal;
    }
}
