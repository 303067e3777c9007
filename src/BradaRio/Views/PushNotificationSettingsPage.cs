/*
 * Builds the form in code: each control comes from a helper that binds it by property name, so it
 * follows whatever PushNotificationSettingsViewModel is set through ViewModel or IViewFor.
 * Switches, pickers and time pickers bind two-way and write edits straight into the view model,
 * while Save runs its SaveCommand.
 */
using BradaRio.ValueConverters;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;

namespace BradaRio.Views
{
    // The push-notification settings of the selected company: what to be told about, when, with which sounds.
    public class PushNotificationSettingsPage : ContentPage, IViewFor<PushNotificationSettingsViewModel>
    {
        /// <summary>
        /// Initializers run before the constructor body, so every control is bound before the
        /// layout is built; children inherit the page's context once inside Content.
        /// </summary>
        public Switch HeatSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.HeatNotificationsEnabled));
        public Switch HealthSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.HealthNotificationsEnabled));
        public Switch GroupSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.GroupNotificationsEnabled));
        public Switch SystemSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.SystemNotificationsEnabled));
        public Switch TemperatureSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.TemperatureNotificationsEnabled));
        public Switch TimeWindowSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.UseTimeWindow));
        public Switch SoundSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.SoundEnabled));
        public Switch CowSoundSwitch { get; } = Toggle(nameof(PushNotificationSettingsViewModel.CowSoundEnabled));
        public Picker HeatLevelPicker { get; } = Choice(nameof(PushNotificationSettingsViewModel.HeatLevelOptions), nameof(PushNotificationSettingsViewModel.SelectedMinHeatLevelOption));
        public Picker HealthLevelPicker { get; } = Choice(nameof(PushNotificationSettingsViewModel.HealthLevelOptions), nameof(PushNotificationSettingsViewModel.SelectedMinHealthLevelOption));
        public TimePicker StartTimePicker { get; } = Time(nameof(PushNotificationSettingsViewModel.StartTime));
        public TimePicker EndTimePicker { get; } = Time(nameof(PushNotificationSettingsViewModel.EndTime));
        public Button SaveButton { get; } = new Button { Text = "Save" };

        public PushNotificationSettingsPage()
        {
            Title = "Notifications";
            var timeWindow = new Label();
            // Label text binds one-way by default, so it only shows the view model's
            // PushNotificationsBetween.
            timeWindow.SetBinding(Label.TextProperty, nameof(PushNotificationSettingsViewModel.PushNotificationsBetween));
            // With a bound command, the button is enabled only while the command can execute.
            SaveButton.SetBinding(Button.CommandProperty, nameof(PushNotificationSettingsViewModel.SaveCommand));
            Content = new StackLayout
            {
                Children = { HeatSwitch, HeatLevelPicker, HealthSwitch, HealthLevelPicker, GroupSwitch, SystemSwitch, TemperatureSwitch, TimeWindowSwitch, timeWindow, StartTimePicker, EndTimePicker, SoundSwitch, CowSoundSwitch, SaveButton }
            };
        }

        /// <summary>
        /// Two-way: toggling writes the boolean back, and a change raised by the view model moves
        /// the switch.
        /// </summary>
        static Switch Toggle(string property)
        {
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, property, BindingMode.TwoWay);
            return toggle;
        }

        // The options in `items`, the chosen one in `selected`.
        static Picker Choice(string items, string selected)
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, items);
            // The chosen value shows only if it is one of the bound options; otherwise nothing is
            // selected.
            picker.SetBinding(Picker.SelectedItemProperty, selected, BindingMode.TwoWay);
            return picker;
        }

        // The time of day of a DateTime property; a chosen time is today at that time.
        static TimePicker Time(string property)
        {
            var picker = new TimePicker();
            // TimePicker.Time is a TimeSpan, so the converter stands between it and the DateTime
            // property.
            picker.SetBinding(TimePicker.TimeProperty, property, BindingMode.TwoWay, new TimeOfDayConverter());
            return picker;
        }

        /// <summary>
        /// Null when the context is unset or of another type; setting it replaces the context every
        /// control binds to.
        /// </summary>
        public PushNotificationSettingsViewModel ViewModel
        {
            get => BindingContext as PushNotificationSettingsViewModel;
            set => BindingContext = value;
        }

        /// <summary>
        /// ReactiveUI's untyped view model; a value of another type throws InvalidCastException,
        /// while null clears the context.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (PushNotificationSettingsViewModel)value;
        }
    }
}
