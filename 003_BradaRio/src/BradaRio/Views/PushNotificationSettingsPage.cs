using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;

namespace BradaRio.Views
{
    // The push-notification settings of the selected company: what to be told about, when, with which sounds.
    public class PushNotificationSettingsPage : ContentPage, IViewFor<PushNotificationSettingsViewModel>
    {
        public Switch HeatSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.HeatNotificationsEnabled));
        public Switch HealthSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.HealthNotificationsEnabled));
        public Switch GroupSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.GroupNotificationsEnabled));
        public Switch SystemSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.SystemNotificationsEnabled));
        public Switch TemperatureSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.TemperatureNotificationsEnabled));
        public Switch TimeWindowSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.UseTimeWindow));
        public Switch SoundSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.SoundEnabled));
        public Switch CowSoundSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.CowSoundEnabled));
        public Button SaveButton { get; } = new Button { Text = "Save" };

        public PushNotificationSettingsPage()
        {
            Title = "Notifications";
            var timeWindow = new Label();
            timeWindow.SetBinding(Label.TextProperty, nameof(PushNotificationSettingsViewModel.PushNotificationsBetween));
            SaveButton.SetBinding(Button.CommandProperty, nameof(PushNotificationSettingsViewModel.SaveCommand));
            Content = new StackLayout
            {
                Children = { HeatSwitch, HealthSwitch, GroupSwitch, SystemSwitch, TemperatureSwitch, TimeWindowSwitch, timeWindow, SoundSwitch, CowSoundSwitch, SaveButton }
            };
        }

        static Switch Toggle(string property)
        {
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, property, BindingMode.TwoWay);
            return toggle;
        }

        public PushNotificationSettingsViewModel ViewModel
        {
            get => BindingContext as PushNotificationSettingsViewModel;
            set => BindingContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (PushNotificationSettingsViewModel)value;
        }
    }
}
