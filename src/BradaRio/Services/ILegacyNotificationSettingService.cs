/*
 * Declares read access to legacy notification settings (timeslot, vibration, sounds), checks for
 * whether any exist, and a way to purge them.
 */
using System;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public interface ILegacyNotificationSettingService
    {
        bool HasLegacySettings { get; }
        bool NotificationsTimeslotEnable { get; }
        TimeSpan? NotificationsTimeslotStart { get; }
        TimeSpan? NotificationsTimeslotEnd { get; }
        bool EnableVibration { get; }
        bool EnableSound { get; }
        bool EnableCowSound { get; }

        Task<bool> HasLegacySettingsAsync();
        Task PurgeLegacySettings();
    }
}
