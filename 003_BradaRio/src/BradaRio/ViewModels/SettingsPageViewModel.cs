using System;
using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    public class SettingsPageViewModel : ReactiveObject
    {
        [Reactive]
        public string Title { get; set; }
        
        [Reactive]
        public string Icon { get; set; }

        [Reactive]
        public string ApiURL { get; set; }

        [Reactive]
        public string LoggedInUser { get; set; }
        
        [Reactive]
        public string Language { get; set; }
        
        [Reactive]
        public bool FahrenheitEnabled { get; set; }

        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> managementSettings;
        private ReactiveCommand<Unit, Unit> _navigateToNotificationSettings;

        public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> ManagementSettings
        {
            get => this.managementSettings;
            set => this.managementSettings = value;
        }

        public ReactiveCommand<Unit, Unit> NavigateToNotificationSettings
        {
            get => _navigateToNotificationSettings;
            set => _navigateToNotificationSettings = value;
        }

        [Reactive]
        public List<string> TemperatureOptions { get; set; }

        public SettingsPageViewModel(BradaRio.Models.SecurityPageModel security)
        {
            UserSettings settings = new UserSettings(security.ApiURL);
            this.LoggedInUser = "testing";
            this.Language = "de-DE";

            FahrenheitEnabled = UserSettings.Instance.FahrenheitEnabled;
            TemperatureOptions = new List<string>{"°C", "°F"};
            this.WhenAnyValue(x => x.FahrenheitEnabled).Subscribe(x =>
            {
                UserSettings.Instance.FahrenheitEnabled = x;
            });
        }
        
    }
}
