/*
 * Holds the state of the push notification settings screen. The constructor narrows the heat and
 * health level choices and wires property watchers, so each warning flag and button image follows
 * its toggle. LoadFromDto fills every setting from a server record. The AllGroups setter prepares
 * the group list and turns each group's selection events into changes of SelectedGroupIds plus a
 * MessagingCenter broadcast. The Android methods open the native settings screens, and the static
 * Instance points at the most recently constructed view model.
 */
using System;
using BradaRio.Core.Models;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using BradaRio.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public partial class PushNotificationSettingsViewModel : ReactiveObject
	{
		private INativeNotifications _nativeNotifications;
		private const string ImageNotificationsEnabled = "green_check_mark.png";
		private const string ImageNotificationsDisabled = "red_cross.png";

		private List<PhysicalGroupModel> _allGroups;

		readonly IList<KeyValuePair<string, string>> _heatLevelOptions;
		readonly IList<KeyValuePair<string, string>> _healthLevelOptions;
		public static PushNotificationSettingsViewModel Instance { get; private set; }

		public List<long> SelectedGroupIds { get; } = new List<long>();

		public string PushNotificationsRemarkHeat { get; }
		public string PushNotificationsRemarkHealth { get; }

		public IList<KeyValuePair<string, string>> HeatLevelOptions => _heatLevelOptions;
		public IList<KeyValuePair<string, string>> HealthLevelOptions => _healthLevelOptions;

		[ReactiveAttribute]
		public KeyValuePair<string, string> SelectedMinHealthLevelOption { set; get; }
		[ReactiveAttribute]
		public KeyValuePair<string, string> SelectedMinHeatLevelOption { set; get; }
		[ReactiveAttribute]
		public bool UseTimeWindow { set; get; }
		[ReactiveAttribute]
		public string PushNotificationsBetween { set; get; }

		/// <summary>
		/// Plain properties: assigning them raises no change notification, unlike the attributed
		/// ones.
		/// </summary>
		public DateTime StartTime { set; get; }
		public DateTime EndTime { set; get; }

		[ReactiveAttribute]
		public bool SoundEnabled { set; get; }
		[ReactiveAttribute]
		public bool CowSoundEnabled { set; get; }
		[ReactiveAttribute]
		public bool ShowCowSound { set; get; }

		[ReactiveAttribute]
		public bool HeatNotificationsEnabled { set; get; }
		[ReactiveAttribute]
		public bool HealthNotificationsEnabled { set; get; }
		[ReactiveAttribute]
		public bool GroupNotificationsEnabled { set; get; }
		[ReactiveAttribute]
		public bool SystemNotificationsEnabled { set; get; }
		[ReactiveAttribute]
		public bool TemperatureNotificationsEnabled { set; get; }

		[ReactiveAttribute]
		public string DeviceToken { set; get; }
		[ReactiveAttribute]
		public string InstallationId { set; get; }

		[ReactiveAttribute]
		public bool HasHealthPermission { set; get; }
		[ReactiveAttribute]
		public bool HasSystemPermission { set; get; }
		[ReactiveAttribute]
		public bool HasHeatPermission { set; get; }

		[ReactiveAttribute]
		public bool ShowHeatManagementSettingWarning { set; get; }
		[ReactiveAttribute]
		public bool ShowHealthManagementSettingWarning { set; get; }

		[ReactiveAttribute]
		public bool HasManagementSettingsPermission { set; get; }

		[ReactiveAttribute]
		public string HeatButtonImage { set; get; }
		[ReactiveAttribute]
		public string HealthButtonImage { set; get; }
		[ReactiveAttribute]
		public string SystemButtonImage { set; get; }

		public bool NotUsingAndroidNotificationChannels => !UsingAndroidNotificationChannels;
		public bool UsingAndroidNotificationChannels { get; }

		public PushNotificationSettingsViewModel(IAuthorizationService authorizationService)
		{
			Instance = this;
			var allHeatLevels = EnumTypeToKeyValuePairFilter.GetKeyValuePairsFromEnum(typeof(MinimumHeatLevels));
			var allHealthLevels = EnumTypeToKeyValuePairFilter.GetKeyValuePairsFromEnum(typeof(MinimumHealthLevels));

			// Keeps only the options whose key is one of three level names, in the enum list's
			// order; the health list below does the same with Alarm in place of High.
			_heatLevelOptions = allHeatLevels.Where(option => MinimumHeatLevels.High.ToString().Equals(option.Key) || MinimumHeatLevels.AutoHigh.ToString().Equals(option.Key) || MinimumHeatLevels.AutoLow.ToString().Equals(option.Key)).ToList();
			_healthLevelOptions = allHealthLevels.Where(option => MinimumHealthLevels.Alarm.ToString().Equals(option.Key) || MinimumHealthLevels.AutoHigh.ToString().Equals(option.Key) || MinimumHealthLevels.AutoLow.ToString().Equals(option.Key)).ToList();
			
			PushNotificationsRemarkHealth = TranslationKeys.PushNotificationsRemarkHealth;
			PushNotificationsRemarkHeat = TranslationKeys.PushNotificationsRemarkHeat;

			// ObservableForProperty reacts to changes only, not to the value at subscription, so
			// nothing here runs until a watched property changes.
			this.ObservableForProperty(vm => vm.HealthNotificationsEnabled).Subscribe(a => ToggleShowHealthWarning());
			this.ObservableForProperty(vm => vm.HeatNotificationsEnabled).Subscribe(a => ToggleShowHeatWarning());
			this.ObservableForProperty(vm => vm.HasHealthPermission).Subscribe(a => ToggleShowHealthWarning());
			this.ObservableForProperty(vm => vm.HasHeatPermission).Subscribe(a => ToggleShowHeatWarning());

            this.ObservableForProperty(vm => vm.HealthNotificationsEnabled).Subscribe(a => SetHealthButtonImage());
            this.ObservableForProperty(vm => vm.HeatNotificationsEnabled).Subscribe(a => SetHeatButtonImage());
            this.ObservableForProperty(vm => vm.SystemNotificationsEnabled).Subscribe(a => SetSystemButtonImage());
        }

		public void SetHeatButtonImage()
		{
			HeatButtonImage = HeatNotificationsEnabled
				? ImageNotificationsEnabled
				: ImageNotificationsDisabled;
		}

		public void SetHealthButtonImage()
		{
			HealthButtonImage = HealthNotificationsEnabled
				? ImageNotificationsEnabled
				: ImageNotificationsDisabled;
		}

		public void SetSystemButtonImage()
		{
			SystemButtonImage = SystemNotificationsEnabled
				? ImageNotificationsEnabled
				: ImageNotificationsDisabled;
		}

		public void RefreshData()
		{
			// Hides both warnings without touching the toggles; the next change of a watched flag
			// or permission recomputes them.
			ShowHealthManagementSettingWarning = false;
			ShowHeatManagementSettingWarning = false;
		}

		void ToggleShowHealthWarning()
		{
			// True only when notifications are on but permission is missing; any other pair gives
			// false.
			ShowHealthManagementSettingWarning = HealthNotificationsEnabled && !HasHealthPermission;
		}

		void ToggleShowHeatWarning()
		{
			ShowHeatManagementSettingWarning = HeatNotificationsEnabled && !HasHeatPermission;
		}

		public void LoadFromDto(NotificationSettingsDto dto)
		{
			// True on every Android device. On iOS it is true only when limited sending is off or
			// unset, or the health minimum is AutoLow. It is false on any other platform.
			HasManagementSettingsPermission = CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android ||
			                                  (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS &&
			                                   (dto.SendLimitedNotifications == false ||
			                                    dto.MinimumHealthState == (int) MinimumHealthLevels.AutoLow ||
			                                    dto.SendLimitedNotifications == null));

			// The management settings level maps to the first entry of the full enum list, which
			// need not be among the filtered options. Any other state is matched by its number
			// against the option values, and no match yields a default pair with null key and
			// value.
			SelectedMinHealthLevelOption = dto.MinimumHealthState == (int) MinimumHealthLevels.ManagementSettings
				? EnumTypeToKeyValuePairFilter.GetKeyValuePairsFromEnum(typeof(MinimumHealthLevels))[0]
				: _healthLevelOptions.FirstOrDefault(entry => entry.Value == dto.MinimumHealthState.ToString());
			SelectedMinHeatLevelOption = dto.MinimumHeatState == (int) MinimumHeatLevels.ManagementSettings
				? EnumTypeToKeyValuePairFilter.GetKeyValuePairsFromEnum(typeof(MinimumHeatLevels))[0]
				: _heatLevelOptions.FirstOrDefault(entry => entry.Value == dto.MinimumHeatState.ToString());

			UseTimeWindow = dto.UseTimeWindow;

			int startTimeHourUtc = dto.NotificationTimeWindowStartUTC;
			int endTimeHourUtc = dto.NotificationTimeWindowEndUTC;
			// The text shows the hours as received in UTC, while StartTime and EndTime below are
			// converted to local time.
			PushNotificationsBetween = $"{TranslationKeys.PushNotificationTimeWindowBetween} {startTimeHourUtc} {TranslationKeys.And} {endTimeHourUtc} {TranslationKeys.HourOfDay}";

			// Builds today plus the hour, marks it GMT and reads it back as local time: hour 6 on
			// a device at UTC+2 gives 08:00 today, and hour 24 gives midnight tomorrow. If parsing
			// fails, the previous StartTime stays.
			if (DateTime.TryParse($"{DateTime.Today.Add(TimeSpan.FromHours(startTimeHourUtc))} GMT", out DateTime startTime))
			{
				StartTime = startTime.ToLocalTime();
			}

			if (DateTime.TryParse($"{DateTime.Today.Add(TimeSpan.FromHours(endTimeHourUtc))} GMT", out DateTime endTime))
			{
				EndTime = endTime.ToLocalTime();
			}

			SoundEnabled = dto.SoundsEnabled;
			CowSoundEnabled = dto.PingByCellNumberSoundEnabled;

			// Copied once here; later changes of SoundEnabled don't update it in this code.
			ShowCowSound = SoundEnabled;
			HealthNotificationsEnabled = dto.HealthNotificationsEnabled;
			HeatNotificationsEnabled = dto.HeatNotificationsEnabled;
			GroupNotificationsEnabled = dto.GroupNotificationsEnabled;
			SystemNotificationsEnabled = dto.SystemNotificationsEnabled;
			TemperatureNotificationsEnabled = dto.TemperatureNotificationsEnabled;

			DeviceToken = dto.DeviceToken;
			InstallationId = dto.AzureInstallationId;

			// Permissions are set equal to the enabled flags, so once loading ends both warning
			// flags are false.
			HasHealthPermission = dto.HealthNotificationsEnabled;
			HasSystemPermission = dto.SystemNotificationsEnabled;
			HasHeatPermission = dto.HeatNotificationsEnabled;

			// Called explicitly because a setter that keeps its value raises no change, which
			// would leave an image unset when a flag loads as false.
			SetHealthButtonImage();
			SetHeatButtonImage();
			SetSystemButtonImage();
		}

		public List<PhysicalGroupModel> AllGroups
		{
			set
			{
				_allGroups = value;
				// Sorts the caller's list in place by name, treating a null name as equal to
				// anything. It then keeps only groups whose IsVisibleViaMobileApp is true,
				// dropping false and null.
				_allGroups?.Sort((x, y) => x.Name?.CompareTo(y?.Name) ?? 0);
				_allGroups = _allGroups?.Where(model => model.IsVisibleViaMobileApp == true).ToList();
				if (_allGroups == null) return;
				foreach (PhysicalGroupModel physicalGroupModel in _allGroups)
				{
					// Only events whose second item is true count: the first subscription toggles
					// the group's id and the second broadcasts the selected ids.
					physicalGroupModel.SendSelectedToViewstateSubject.Where(a => a.Item2).Subscribe(a => ToggleIsGroupSelected(physicalGroupModel));
					physicalGroupModel.SendSelectedToViewstateSubject.Where(a => a.Item2).Subscribe(a => SendSelectedGroupsToWorker());
				}
			}
		}

		void ToggleIsGroupSelected(PhysicalGroupModel group)
		{
			// Remove fails only when the id is absent, so each call flips membership: with ids
			// [3], an event for group 3 leaves [], and the next restores [3].
			if (!SelectedGroupIds.Remove(group.Id)) SelectedGroupIds.Add(group.Id);
		}

		/// <summary>
		/// Sends a copy, so receivers keep a snapshot that later toggles don't change.
		/// </summary>
		void SendSelectedGroupsToWorker() => MessagingCenter.Send(this, nameof(SelectedGroupIds), SelectedGroupIds.ToList());

		#region Not shared

		public void ShowAndroidNotificationSettings()
		{
			// The using expression is read before the new instance is fetched. At the end it
			// disposes the instance left by the previous call, if that one is disposable, while
			// the new one stays in the field.
			using (_nativeNotifications as IDisposable)
			{
				_nativeNotifications = DependencyService.Get<INativeNotifications>();
				_nativeNotifications.ShowNativeNotificationSettings();
			}
		}

		public void ShowAndroidNotificationChannelSettings(string channelId)
		{
			using (_nativeNotifications as IDisposable)
			{
				_nativeNotifications = DependencyService.Get<INativeNotifications>();
				_nativeNotifications.ShowNativeNotificationChannelSettings(channelId);
			}
		}

		#endregion
	}
}
