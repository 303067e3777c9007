/*
 * Reads notification preferences stored under fixed keys in SecureStorage and exposes them as
 * read-only properties. It can also delete those keys. HasLegacySettingsAsync fills the properties
 * only when the vibration key exists, so that key acts as the marker for the whole set.
 * CleanLegacyNotificationSettings keeps deleting until that marker reads back as absent, then
 * clears HasLegacySettings.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Models;
using Xamarin.Forms;

namespace BradaRio.Services
{
    public class LegacyNotificationSettingService : ILegacyNotificationSettingService, IEnableLogger
    {
        private const string SettingNotificationsEnableVibration = "SettingNotificationsEnableVibration";
        private const string SettingNotificationsEnableAudio = "SettingNotificationsEnableAudio";
        private const string SettingNotificationsEnableCowSound = "SettingNotificationsEnableCowSound";
        private const string SettingNotificationsAlwaysShow = "SettingNotificationsAlwaysShow";
        private const string SettingNotificationsTimeslotEnable = "SettingNotificationsTimeslotEnable";
        private const string SettingNotificationsTimeslotStart = "SettingNotificationsTimeslotStart";
        private const string SettingNotificationsTimeslotEnd = "SettingNotificationsTimeslotEnd";

        public bool HasLegacySettings { get; private set; }

        public bool NotificationsTimeslotEnable { get; private set; }
        public TimeSpan? NotificationsTimeslotStart { get; private set; }
        public TimeSpan? NotificationsTimeslotEnd { get; private set; }
        public bool EnableVibration { get; private set; }
        public bool EnableSound { get; private set; }
        public bool EnableCowSound { get; private set; }

        public LegacyNotificationSettingService()
        {
        }

        public async Task<bool> HasLegacySettingsAsync()
        {
            // The first read runs on the thread pool; its result decides whether any of the other
            // keys are read.
            var enableVibration = await Task.Run(async () =>
                await SecureStorage.LoadBoolAsync(SettingNotificationsEnableVibration)).ConfigureAwait(false);

            // When the vibration key is absent, no property is touched and HasLegacySettings keeps
            // its earlier value, which starts as false.
            if (enableVibration.HasValue)
            {
                HasLegacySettings = true;
                EnableVibration = enableVibration.Value;
                // A missing key falls back to a default: sound defaults to on, while cow sound and
                // the timeslot default to off. Missing start and end times stay null.
                EnableSound = await SecureStorage.LoadBoolAsync(SettingNotificationsEnableAudio).ConfigureAwait(false) ?? true;
                EnableCowSound = await SecureStorage.LoadBoolAsync(SettingNotificationsEnableCowSound).ConfigureAwait(false) ?? false;
                NotificationsTimeslotEnable = await SecureStorage.LoadBoolAsync(SettingNotificationsTimeslotEnable).ConfigureAwait(false) ?? false;
                NotificationsTimeslotStart = await SecureStorage.LoadTimeSpanAsync(SettingNotificationsTimeslotStart).ConfigureAwait(false);
                NotificationsTimeslotEnd = await SecureStorage.LoadTimeSpanAsync(SettingNotificationsTimeslotEnd).ConfigureAwait(false);
            }

            return HasLegacySettings;
        }

        /// <summary>
        /// Runs the cleanup on the thread pool so its blocking sleeps do not hold the caller's
        /// thread.
        /// </summary>
        public Task PurgeLegacySettings() => Task.Run(CleanLegacyNotificationSettings);

        public void CleanLegacyNotificationSettings()
        {
            {
                var i = 0;
                // Each pass removes all seven keys, waits 100 ms and reads the marker again.
                // Because this is a do-while, at least one pass runs even when HasLegacySettings
                // is already false.
                do
                {
                    SecureStorage.Remove(SettingNotificationsEnableVibration);
                    SecureStorage.Remove(SettingNotificationsEnableAudio);
                    SecureStorage.Remove(SettingNotificationsEnableCowSound);
                    SecureStorage.Remove(SettingNotificationsAlwaysShow);
                    SecureStorage.Remove(SettingNotificationsTimeslotEnable);
                    SecureStorage.Remove(SettingNotificationsTimeslotStart);
                    SecureStorage.Remove(SettingNotificationsTimeslotEnd);

                    System.Threading.Thread.Sleep(100);

                    var hasLegacySetting =
                        SecureStorage.LoadBool(SettingNotificationsEnableVibration);

                    if (!hasLegacySetting.HasValue)
                    {
                        HasLegacySettings = false;
                    }

                    i++;
                    // On the fifth pass it waits an extra 500 ms, and it gives up after the 25th
                    // pass. If the marker never disappears, that is 25 × 100 ms + 500 ms = 3 s of
                    // sleeping, and HasLegacySettings stays true.
                    if (i == 5)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                    else if(i >= 25)
                    {
                        break;
                    }
                    
                } while (HasLegacySettings);
            }
        }
    }
}
