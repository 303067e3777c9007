/*
 * Defines two enumerations, for sound categories and channel sound modes, and a channel that holds
 * one mode, which Is compares with a given one.
 */
namespace BradaRio.Utilities
{
    // The ids of the notification channels.
    public enum SystemSoundCategory
    {
        GeneralNotification,
        UrgentNotification
    }

    public enum ChannelSoundSettingMode
    {
        Off,
        Silent,
        Vibrate,
        Sound
    }

    public class NotificationChannel
    {
        public ChannelSoundSettingMode Mode { get; set; }

        public bool Is(ChannelSoundSettingMode mode) => Mode == mode;
    }
}
