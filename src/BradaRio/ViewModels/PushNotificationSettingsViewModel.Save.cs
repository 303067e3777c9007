/*
 * Copies this view model's notification choices into a settings DTO and saves it through
 * NotificationsSettingsService. SaveCommand starts from the service's current settings when it has
 * them, so fields that WriteToDto skips keep their stored values. The filled DTO then goes to
 * SaveAsync, and the command completes when that task does.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using BradaRio.Core.Models;
using BradaRio.Services;
using ReactiveUI;
using Splat;

namespace BradaRio.ViewModels
{
	public partial class PushNotificationSettingsViewModel
	{
		/// <summary>
		/// Backing field for SaveCommand, filled on first read.
		/// </summary>
		private ReactiveCommand<Unit, Unit> _saveCommand;

		// Writes the choices back into the selected company's settings and saves them (device and server).
		public ReactiveCommand<Unit, Unit> SaveCommand => _saveCommand ??= ReactiveCommand.CreateFromTask(() =>
		{
			var service = Locator.Current.GetService<NotificationsSettingsService>();
			// With no current settings, a new DTO starts from its own defaults.
			var dto = service.CurrentSettings ?? new NotificationSettingsDto();
			WriteToDto(dto);
			return service.SaveAsync(dto);
		});

		public void WriteToDto(NotificationSettingsDto dto)
		{
			// An option whose Value is not an integer leaves the stored level unchanged.
			if (int.TryParse(SelectedMinHealthLevelOption.Value, out var health)) dto.MinimumHealthState = health;
			if (int.TryParse(SelectedMinHeatLevelOption.Value, out var heat)) dto.MinimumHeatState = heat;
			dto.UseTimeWindow = UseTimeWindow;
			// Only the hour is kept, in UTC: a local 22:45 at UTC+2 stores 20. An unset time keeps
			// the stored hour.
			if (StartTime != default) dto.NotificationTimeWindowStartUTC = StartTime.ToUniversalTime().Hour;
			if (EndTime != default) dto.NotificationTimeWindowEndUTC = EndTime.ToUniversalTime().Hour;
			dto.SoundsEnabled = SoundEnabled;
			// The cow sound counts as enabled only together with sounds in general, so turning
			// sounds off also clears it.
			dto.PingByCellNumberSoundEnabled = SoundEnabled && CowSoundEnabled;
			dto.HealthNotificationsEnabled = HealthNotificationsEnabled;
			dto.HeatNotificationsEnabled = HeatNotificationsEnabled;
			dto.GroupNotificationsEnabled = GroupNotificationsEnabled;
			dto.SystemNotificationsEnabled = SystemNotificationsEnabled;
			dto.TemperatureNotificationsEnabled = TemperatureNotificationsEnabled;
		}
	}
}
