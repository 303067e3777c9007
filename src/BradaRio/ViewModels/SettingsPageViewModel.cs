/*
 * Backs the settings page: it fills display values from the security model, the authentication
 * service and the current culture, keeps the temperature unit in sync with the shared
 * UserSettings, and loads server management settings in the background. A command builds and
 * pushes the notification settings page, seeding it with the notification service's current
 * settings. Service lookups go through Splat's locator, and a missing registration usually leaves
 * the related value null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BradaRio.Services;
using Splat;
using Xamarin.Forms;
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

        /// <summary>
        /// Each entry pairs a category name with that category's list of setting type and
        /// value-as-text pairs.
        /// </summary>
        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> managementSettings;
        private ReactiveCommand<Unit, Unit> _navigateToNotificationSettings;

        public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> ManagementSettings
        {
            get => this.managementSettings;
            set => this.RaiseAndSetIfChanged(ref this.managementSettings, value);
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
            this.ApiURL = security.ApiURL;
            this.Title = "Settings";
            this.Icon = "\uf013";
            // Stays null when no authentication service is registered.
            this.LoggedInUser = Locator.Current.GetService<IAuthenticationService>()?.CurrentUsername;
            this.Language = CultureInfo.CurrentUICulture.Name;

            // Seeded from the shared setting first, so the subscription below starts by writing
            // back the same value.
            FahrenheitEnabled = UserSettings.Instance.FahrenheitEnabled;
            TemperatureOptions = new List<string>{"°C", "°F"};
            // WhenAnyValue emits the current value and then each change, so toggling the unit
            // updates the value SettingDoubleConverter reads on its next conversion.
            this.WhenAnyValue(x => x.FahrenheitEnabled).Subscribe(x =>
            {
                UserSettings.Instance.FahrenheitEnabled = x;
            });

            // Each run builds a fresh view-model and view, so state from an earlier visit is not
            // reused.
            NavigateToNotificationSettings = ReactiveCommand.CreateFromTask(async () =>
            {
                var viewModel = new PushNotificationSettingsViewModel(Locator.Current.GetService<IAuthorizationService>());
                // Without a registered view the command fails; ReactiveCommand reports the
                // exception through ThrownExceptions instead of crashing the page.
                var view = ViewLocator.Current.ResolveView(viewModel) ?? throw new InvalidOperationException("No page registered for the notification settings");
                var settings = Locator.Current.GetService<NotificationsSettingsService>()?.CurrentSettings;
                // With no settings service or no current settings, the page opens with the
                // view-model's own defaults.
                if (settings != null) viewModel.LoadFromDto(settings);
                view.ViewModel = viewModel;
                // Pushes onto the detail page's stack when the main page is a MasterDetailPage,
                // otherwise onto the main page's own navigation.
                await ((Application.Current.MainPage as MasterDetailPage)?.Detail.Navigation ?? Application.Current.MainPage.Navigation).PushAsync((Page)view);
            });

            // If the API factory is not registered, the null-conditional skips the whole chain and
            // ManagementSettings stays null.
            Locator.Current.GetService<IBradaRioApiServiceFactory>()?.GetInstance().ToObservable()
                .SelectMany(api => api.GetSettings())
                .Subscribe(page => ManagementSettings = page.Categories
                    .Select(c => new KeyValuePair<string, List<KeyValuePair<string, string>>>(c.Name, c.Settings.Select(x => new KeyValuePair<string, string>(x.Type, x.Value.ToString(CultureInfo.CurrentCulture))).ToList()))
                    .ToList(), ex => this.Log().Warn(ex, "Settings could not be loaded"));
        }
        
    }
}
