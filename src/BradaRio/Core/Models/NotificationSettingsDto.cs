/*
 * Carries a device's notification settings to and from the server as JSON, with each field named
 * in camel case. The JsonIgnore properties are second names that read and write straight through
 * to serialized fields. Both names therefore always agree, and only the serialized name travels.
 */
using System;
using Newtonsoft.Json;

namespace BradaRio.Core.Models
{
    public class NotificationSettingsDto
    {
        [JsonProperty("serverId")]
        public Guid ServerId { get; set; }

        [JsonProperty("azureInstallationId")]
        public string AzureInstallationId { get; set; }

        [JsonProperty("deviceToken")]
        public string DeviceToken { get; set; }

        /// <summary>
        /// Nullable, so the server can leave it unset. AlwaysShow reads a null here as false.
        /// </summary>
        [JsonProperty("sendLimitedNotifications")]
        public bool? SendLimitedNotifications { get; set; }

        [JsonProperty("minimumHealthState")]
        public int MinimumHealthState { get; set; }

        [JsonProperty("minimumHeatState")]
        public int MinimumHeatState { get; set; }

        [JsonProperty("useTimeWindow")]
        public bool UseTimeWindow { get; set; }

        [JsonProperty("notificationTimeWindowStartUTC")]
        public int NotificationTimeWindowStartUTC { get; set; }

        [JsonProperty("notificationTimeWindowEndUTC")]
        public int NotificationTimeWindowEndUTC { get; set; }

        /// <summary>
        /// Sounds and the five notification kinds default to on. A new object, or JSON that omits
        /// these fields, leaves them enabled, because Json.NET keeps the initializer value for
        /// absent members.
        /// </summary>
        [JsonProperty("soundsEnabled")]
        public bool SoundsEnabled { get; set; } = true;

        [JsonProperty("pingByCellNumberSoundEnabled")]
        public bool PingByCellNumberSoundEnabled { get; set; }

        [JsonProperty("healthNotificationsEnabled")]
        public bool HealthNotificationsEnabled { get; set; } = true;

        [JsonProperty("heatNotificationsEnabled")]
        public bool HeatNotificationsEnabled { get; set; } = true;

        [JsonProperty("groupNotificationsEnabled")]
        public bool GroupNotificationsEnabled { get; set; } = true;

        [JsonProperty("systemNotificationsEnabled")]
        public bool SystemNotificationsEnabled { get; set; } = true;

        [JsonProperty("temperatureNotificationsEnabled")]
        public bool TemperatureNotificationsEnabled { get; set; } = true;

        [JsonIgnore]
        public bool NotificationsTimeslotEnable { get => UseTimeWindow; set => UseTimeWindow = value; }

        /// <summary>
        /// Inverts the stored flag: setting AlwaysShow to true writes SendLimitedNotifications as
        /// false. Any set replaces a null with a definite value.
        /// </summary>
        [JsonIgnore]
        public bool AlwaysShow { get => SendLimitedNotifications == false; set => SendLimitedNotifications = !value; }

        [JsonIgnore]
        public bool LocalSoundNotifications { get => SoundsEnabled; set => SoundsEnabled = value; }

        /// <summary>
        /// Unlike the other local settings, this one is serialized under its own JSON name rather
        /// than aliasing another field.
        /// </summary>
        [JsonProperty("localVibrationNotifications")]
        public bool LocalVibrationNotifications { get; set; }

        [JsonIgnore]
        public bool LocalCowSoundNotifications { get => PingByCellNumberSoundEnabled; set => PingByCellNumberSoundEnabled = value; }
    }
}
