/*
 * Gives typed access to the TranslationKeys resource: push-notification remarks, time-window
 * wording, connection words and an hour label. Each one is looked up by its property name in the
 * current UI culture. Translate checks this table last, so a key present in an earlier table
 * resolves there instead.
 */
using System.Resources;

namespace BradaRio.Translations
{
    // Strongly typed access to TranslationKeys.resx (English).
    public static class TranslationKeys
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(TranslationKeys).FullName, typeof(TranslationKeys).Assembly);

        public static string PushNotificationsRemarkHealth => ResourceManager.GetString(nameof(PushNotificationsRemarkHealth));
        public static string PushNotificationsRemarkHeat => ResourceManager.GetString(nameof(PushNotificationsRemarkHeat));
        public static string PushNotificationTimeWindowBetween => ResourceManager.GetString(nameof(PushNotificationTimeWindowBetween));
        public static string And => ResourceManager.GetString(nameof(And));
        public static string HourOfDay => ResourceManager.GetString(nameof(HourOfDay));
        public static string Offline => ResourceManager.GetString(nameof(Offline));
        public static string Catching => ResourceManager.GetString(nameof(Catching));
    }
}
