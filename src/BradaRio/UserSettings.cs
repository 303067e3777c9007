/*
 * Stores the Fahrenheit preference in the iOS standard user defaults, as the text of a bool.
 * Instance creates a shared object on first use, but any constructor call replaces it.
 */
using Foundation;

namespace BradaRio
{
    // The user's own settings: temperatures in °C or °F, kept in the iOS user defaults.
    public class UserSettings
    {
        private const string FahrenheitKey = "FahrenheitEnabled";
        private static UserSettings _instance;

        public static UserSettings Instance => _instance ??= new UserSettings(null);

        public UserSettings(string apiUrl)
        {
            // The most recently constructed object becomes the shared instance.
            _instance = this;
        }

        public bool FahrenheitEnabled
        {
            // The value is compared with bool.TrueString ("True"), so a missing key or any other
            // text reads as false.
            get => NSUserDefaults.StandardUserDefaults.StringForKey(FahrenheitKey) == bool.TrueString;
            set
            {
                // Synchronize writes the defaults to storage right away.
                NSUserDefaults.StandardUserDefaults.SetString(value.ToString(), FahrenheitKey);
                NSUserDefaults.StandardUserDefaults.Synchronize();
            }
        }
    }
}
