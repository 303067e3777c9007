/*
 * Shows one animal's seven-day activity, heat and rumination chart, with results cached locally
 * for five minutes. LoadChart reads the cache first and calls the API only when no fresh entry
 * exists. FetchChart clears the cached keys and then runs the same load, so it always reaches the
 * API. Both commands pass their result to a handler. That handler refills ChartModel through
 * ExecuteMapSuccess and then publishes ChartData. FetchChart also writes the new data back to the
 * cache.
 */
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

		/// <summary>
		/// Depends on the current Animal: an AnimalID of 42 gives "42_ACTIVITY", and a null Animal
		/// gives "_ACTIVITY".
		/// </summary>
		private string ActivityCacheKey
		{
			get => ($"{Animal?.AnimalID}_ACTIVITY");
		}

		/// <summary>
		/// Nothing is stored under this key here; FetchChart only invalidates it, alongside the
		/// activity key.
		/// </summary>
		private string BehaviourCacheKey
		{
			get => ($"{Animal?.AnimalID}_BEHAVIOUR");
		}

		/// <summary>
		/// The payload that is cached and bound to the chart. Any of the three lists can be null,
		/// for example when the API response lacks one, and ExecuteMapSuccess allows for that.
		/// </summary>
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
			/// <summary>
			/// Heat is stored in the _behaviour field.
			/// </summary>
			public List<DateTimeValue> Heat { set { _behaviour = value; } get { return _behaviour; } }
			public List<DateTimeValue> Rumination { set { _rumin = value; } get { return _rumin; } }
		}

		public ActivityChartViewModel() : base(TimeSpan.FromDays(7))
        {
            // The command's results go to the Subscribe handler and its errors go to
            // ThrownExceptions. Subscribing to ThrownExceptions keeps ReactiveUI from rethrowing
            // those errors to its default handler.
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
			// GetOrFetchObject returns the cached value if it has not expired. Otherwise it runs
			// the lambda and stores the result for five minutes.
			return await BlobCache.LocalMachine.GetOrFetchObject(ActivityCacheKey, async () =>
			{
				var api = await ModuleLocator.ModuleLocator.Service.ConfigureAwait(false);
				// A single Now value bounds both the API query and StartTime/EndTime, so the
				// request and the chart axis cover the same seven days.
				var endTime = DateTime.Now;
				var result = await api.GetAnimalActivity(Animal.AnimalID, RxPatterns.ApiDate(endTime.AddDays(-7)), RxPatterns.ApiDate(endTime)).ConfigureAwait(false);
				return new ActivityChartDataModel { StartTime = endTime.AddDays(-7), EndTime = endTime, Active = result.Active, Heat = result.Heat, Rumination = result.Rumination };
			}, DateTimeOffset.Now.AddMinutes(5));
		}

		/// <summary>
		/// Invalidating the keys first makes the following ExecuteLoadCommand call skip the cache
		/// and query the API.
		/// </summary>
		private async Task<ActivityChartDataModel> ExecuteFetchCommand()
		{
			ExecuteFetchProcessing();
			foreach(var x in await BlobCache.LocalMachine.GetAllKeys()) {
				if((x == ActivityCacheKey) || (x == BehaviourCacheKey)) {
					await BlobCache.LocalMachine.Invalidate(x);
				}
			};

			return await ExecuteLoadCommand();
		}

		private void ExecuteLoadSuccess(ActivityChartDataModel activity)
		{
			ExecuteMapSuccess(activity);

			ChartData = activity;
		}

		private void ExecuteLoadFailure(Exception exception)
		{
			// A 404 from the API only closes the loading dialog. Every other failure shows the
			// exception message.
			if(exception is WebException && ((exception as WebException).Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound) {
				UserDialogs.Instance.HideLoading();
			} else {
				UserDialogs.Instance.ShowError(exception.Message);
			}
		}

		private void ExecuteFetchProcessing()
		{
			UserDialogs.Instance.ShowLoading(AppResources.Global_Loading);
		}

		private void ExecuteFetchSuccess(ActivityChartDataModel data)
		{
            // Rewrites the cache entry so its five-minute expiry starts from this fetch.
            BlobCache.LocalMachine.InsertObject(ActivityCacheKey, data, DateTimeOffset.Now.AddMinutes(5));

			ExecuteMapSuccess(data);

			UserDialogs.Instance.HideLoading();

			ChartData = data;
		}

		private void ExecuteFetchFailure(Exception exception)
		{
			UserDialogs.Instance.HideLoading();
			UserDialogs.Instance.ShowError(exception.Message);
		}

		private void ExecuteMapSuccess(ActivityChartDataModel x)
		{
			// Clears the old series first so they don't merge with the new ones. The axis range is
			// set only when both bounds are present. Null series are passed as empty lists.
			ChartModel.Clear();
			if (x.StartTime.HasValue && x.EndTime.HasValue) ChartModel.SetMinMax(x.StartTime.Value, x.EndTime.Value);
			ChartModel.SetActivityData(x.Active ?? new List<DateTimeValue>());
			ChartModel.SetHeatData(x.Heat ?? new List<DateTimeValue>());
			ChartModel.SetRuminationData(x.Rumination ?? new List<DateTimeValue>());
		}
	}
}
