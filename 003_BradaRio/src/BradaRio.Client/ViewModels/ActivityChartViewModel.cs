using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Extensions;
using BradaRio.Models;
using BradaRio.Resx;
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
	public class ActivityChartViewModel : BaseChartWithEventsViewModel<ActivityChartModel>, IChartViewModel<ActivityChartViewModel.ActivityChartDataModel>
	{
		private readonly ReactiveCommand<Unit, ActivityChartDataModel> _fetchChartCommand;
		private readonly ReactiveCommand<Unit, ActivityChartDataModel> _loadChartCommand;
		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		[Reactive]
		public ActivityChartDataModel ChartData { get; private set; }

		public ReactiveCommand<Unit, ActivityChartDataModel> FetchChart => _fetchChartCommand;

		System.Windows.Input.ICommand IChartViewModel.FetchChart => _fetchChartCommand;

		public ReactiveCommand<Unit, ActivityChartDataModel> LoadChart => _loadChartCommand;

		BaseChartModel IChartViewModel.ChartModel => this.ChartModel;

		private string ActivityCacheKey
		{
			get => (AccessToken + "_ACTIVITY");
		}

		private string BehaviourCacheKey
		{
			get => (AccessToken + "_BEHAVIOUR");
		}

		public class ActivityChartDataModel
		{
			private List<DateTimeValue> _activity;
			private List<DateTimeValue> _behaviour;
			private List<DateTimeValue> _rumin;

			public ActivityChartDataModel()
			{
			}

			public DateTime? StartTime { set; get; }
			public DateTime? EndTime { set; get; }

			public List<DateTimeValue> Active { set { _activity = value; } get { return _activity; } }
			public List<DateTimeValue> Heat { set { _behaviour = value; } get { return _behaviour; } }
			public List<DateTimeValue> Rumination { set { _rumin = value; } get { return _rumin; } }
		}

		public ActivityChartViewModel()
        {
            _loadChartCommand = ReactiveCommand.CreateFromTask(async () => {
				return await ExecuteLoadCommand();
			});
			_loadChartCommand.Subscribe((chartModel) => {
				ExecuteLoadSuccess(chartModel);
			});
			_loadChartCommand.ThrownExceptions.Subscribe((exception) => {
				ExecuteLoadFailure(exception);
			});

            _fetchChartCommand= ReactiveCommand.CreateFromTask(async () => {
                return await ExecuteFetchCommand();
            });
            _fetchChartCommand.Subscribe((chartModel) => {
				ExecuteFetchSuccess(chartModel);
			});
			_fetchChartCommand.ThrownExceptions.Subscribe((exception) => {
				ExecuteFetchFailure(exception);
			});

            Title = AppResources.ChartActivity_Title;
            Icon = "Icons.watch_vibration_white.png";
		}

		private void ExecuteLoadProcessing()
		{
			UserDialogs.Instance.ShowLoading(AppResources.Global_Loading);
		}

		private async Task<ActivityChartDataModel> ExecuteLoadCommand()
		{
			var result = await Xamarin.Forms.DependencyService.Get<IIBradaRioService>().GetActivityAsync(AccessToken, AnimalFarmNumber).ConfigureAwait(false);

            var intervalLength = result.ActivityInterval;
            
            var startTime = result.StartDateTime;
            var intervals = result.Time
                .OrderByDescending(x => x.Interval)
                .Select((item, i) => new { Model = item, Interval = new TimeSpan(0, (result.Time.Count - i - 1) * intervalLength, 0) })
                .ToDictionary(x => x.Interval, x => x.Model);

            var intervalsWithLocation = result.Time
                .OrderByDescending(x => x.Interval)
                .Where(x => (0.0 != x.Lat) && (0.0 != x.Long))
                .Select((item, i) => new { Model = item, Interval = new TimeSpan(0, (result.Time.Count - i - 1) * intervalLength, 0) })
                .ToDictionary(x => x.Interval, x => x.Model);

            var model = new ActivityChartDataModel();
			model.StartTime = (DateTime?)startTime;

            model.Active = intervals
                .Where(x => x.Value.Behaviour == "ACTIVE")
                .Select(x => new DateTimeValue { Date = x.Key, Value = x.Value.Activity, GroupingValue = x.Value.Activity })
                .ToList();
            
            model.Heat = intervalsWithLocation
                .Where(x => x.Value.Behaviour == "HEAT")
                .Select(x => new DateTimeValue { Date = x.Key, Value = x.Value.Activity, GroupingValue = x.Value.Activity })
                .ToList();

            model.Rumination = intervals
                .Where(x => x.Value.Behaviour == "RUMIN")
                .Select(x => new DateTimeValue { Date = x.Key, Value = x.Value.Rumination, GroupingValue = x.Value.Rumination })
                .ToList();

			return model;
		}

		private async Task<ActivityChartDataModel> ExecuteFetchCommand()
		{
			foreach(var x in await BlobCache.LocalMachine.GetAllKeys()) {
				if((x == ActivityCacheKey) || (x == BehaviourCacheKey)) {
					await BlobCache.LocalMachine.Invalidate(x);
				}
			};

			return await ExecuteLoadCommand();
		}

		private void ExecuteLoadSuccess(ActivityChartDataModel activity)
		{
			UpdateLayersWithAnimal(AnimalFarmNumber);

			ChartData = activity;
		}

		private void ExecuteLoadFailure(Exception exception)
		{
			if(exception is WebException && ((exception as WebException).Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound) {
				ExecuteLoadProcessing();
			} else {
				UserDialogs.Instance.ErrorToast(exception);
			}
		}

		private void ExecuteFetchProcessing()
		{
			UserDialogs.Instance.ShowLoading(AppResources.Global_Loading);
		}

		private void ExecuteFetchSuccess(ActivityChartDataModel data)
		{
            BlobCache.LocalMachine.InsertObject(ActivityCacheKey, data);

			UpdateLayersWithAnimal(AnimalFarmNumber);

			UserDialogs.Instance.HideLoading();

			ChartData = data;
		}

		private void ExecuteFetchFailure(Exception exception)
		{
			UserDialogs.Instance.ErrorToast(exception);
		}

		private void ExecuteMapSuccess(ActivityChartDataModel x)
		{
			this.ChartModel = new ActivityChartModel(x.Active, x.Heat, x.Rumination, x.StartTime, x.EndTime);
		}
	}
}
