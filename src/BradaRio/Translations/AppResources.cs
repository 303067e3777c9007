/*
 * Gives typed access to menu and animal page titles from the AppResources resource. Each one is
 * looked up by its property name against the current UI culture whenever it is read.
 */
using System.Resources;

namespace BradaRio.Translations
{
    // Strongly typed access to AppResources.resx (English).
    public static class AppResources
    {
        /// <summary>
        /// TranslationExtension.Translate searches this manager first, so a key here wins over the
        /// same key in any other table.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AppResources).FullName, typeof(AppResources).Assembly);

        /// <summary>
        /// The key is the property name letter for letter, so the resx entry must be spelled
        /// exactly as the property is.
        /// </summary>
        public static string mnenu_entry_cml => ResourceManager.GetString(nameof(mnenu_entry_cml));
        public static string menu_entry_devices => ResourceManager.GetString(nameof(menu_entry_devices));
        public static string fresh_cows_list_title => ResourceManager.GetString(nameof(fresh_cows_list_title));
        public static string animal_details_title => ResourceManager.GetString(nameof(animal_details_title));
        public static string animal_events_title => ResourceManager.GetString(nameof(animal_events_title));
        public static string animal_behaviour_title => ResourceManager.GetString(nameof(animal_behaviour_title));
        public static string animal_behaviour_by_hour_title => ResourceManager.GetString(nameof(animal_behaviour_by_hour_title));
    }
}
