/*
 * Loads fourteen days of nutrition data for one group and feeds it to the chart model. Executing
 * FetchChart starts a background API call through OnFetchChartCommand, which sets IsBusy. The
 * result is stored in Nutrition on the main thread, and completion or failure clears IsBusy. The
 * command's own observable waits for IsBusy to turn false, then emits Nutrition or throws the
 * stored error, which is shown in a dialog. GetChartDataByDay then loads a page into the chart.
 */
using Acr.UserDialogs;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class NutritionByDayChartViewModel : BaseChartWithGroupEventsViewModel<NutritionByDayChartModel>, IChartViewModel<NutritionPageModel>
    {

        #region Properties

        //Shared properties
        [ReactiveAttribute]
		public string Title { get; set; }

		[ReactiveAttribute]
		public string Icon { get; set; }

		//Own properties
		private ReactiveCommand<Unit, NutritionPageModel> _fetchChartReactiveCommand;
		private ReactiveCommand<Unit, NutritionPageModel> _loadChartReactiveCommand;
		/// <summary>
		/// Holds the failure of the latest fetch; it is cleared when a fetch starts and read once
		/// IsBusy turns false.
		/// </summary>
		private Exception _fetchChartException;

		#endregion

		#region IChartViewModel
		
		[ReactiveAttribute]
        public NutritionPageModel Nutrition { get; private set; }

		public ReactiveCommand<Unit, NutritionPageModel> FetchChart { get; private set; }
		public ReactiveCommand<Unit, NutritionPageModel> LoadChart { get; private set; }

		System.Windows.Input.ICommand IChartViewModel.FetchChart => FetchChart;
		BaseChartModel IChartViewModel.ChartModel => ChartModel;

		private string CacheKey
		{
			get;
		}
		#endregion

		[ReactiveAttribute]
		public bool IsBusy { get; set; }

		public GroupModel SelectedItem { get; set; }

		public string InitialGroupId { get; set; }

		public NutritionByDayChartViewModel(GroupModel group) : base(TimeSpan.FromDays(14))
		{
			Title = group?.Name;
			Group = group;
			SelectedItem = group;
			InitialGroupId = group?.Id.ToString();
			FetchChart = ReactiveCommand.CreateFromObservable(() =>
			{
				OnFetchChartCommand();
				// WhenAnyValue first replays the current value, which is true here because
				// OnFetchChartCommand just set it. The filter therefore waits for the next false,
				// and Take(1) completes right after it.
				return this.WhenAnyValue(x => x.IsBusy).Where(busy => !busy).Take(1).Select(_ => _fetchChartException == null ? Nutrition : throw _fetchChartException);
			});
			FetchChart.ThrownExceptions.Subscribe(exception => UserDialogs.Instance.ShowError(exception.Message));
			LoadChart = ReactiveCommand.CreateFromObservable(() => FetchChart.Execute());
		}
		
		public IObservable<NutritionPageModel> GetGroupNutritionChartsData() => FetchChart.Execute();

		public void GetChartDataByDay(NutritionPageModel nutritionPage)
		{
			ChartModel.Clear();
			// A null page or a null Overview yields an empty list, which leaves the chart blank.
			ChartModel.SetNutritionData(nutritionPage?.Overview ?? new System.Collections.Generic.List<GroupOverview>());
			this.RaisePropertyChanged(nameof(ChartModel));
			// The empty handlers discard both the results and the errors of the event fetch.
			FetchGroupEvents.Execute().Subscribe(_ => { }, _ => { });
		}

		#region Actions

		private void OnFetchChartCommand()
		{
			IsBusy = true;
			_fetchChartException = null;

			Task<NutritionPageModel> task = Task.Run(async () =>
			{
				// Five retries 500 ms apart allow up to six attempts and about 2.5 seconds of
				// waiting. ExecuteAndCaptureAsync reports a failure in the outcome instead of
				// throwing.
				var response = await Policy
						.Handle<Exception>()
						.WaitAndRetryAsync(5,
						retryAttempt => TimeSpan.FromMilliseconds(500))
						.ExecuteAndCaptureAsync(async () =>
						{
							return await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance())
								.GetNutritionByDay(SelectedItem.GroupId, DateTime.Today.AddDays(-14).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));

						});

				if (response.Outcome == OutcomeType.Failure)
				{
					throw response.FinalException;
				}

				return response.Result;
			});
			task.ToObservable()
				.SubscribeOn(RxApp.TaskpoolScheduler)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(OnLoadChartCommand, OnErrorLoadChartCommand, OnCompletedLoadChartCommand);
		}

		/// <summary>
		/// Stores the exception before clearing IsBusy, so the waiting FetchChart observable sees
		/// it and throws instead of emitting the old Nutrition.
		/// </summary>
		private void OnErrorLoadChartCommand(Exception exception)
		{
			_fetchChartException = exception;
			IsBusy = false;
		}

		private void OnCompletedLoadChartCommand()
		{
			// On success, OnNext has already set Nutrition, so the waiting observable emits the
			// new value.
			IsBusy = false;
		}

		private void OnLoadChartCommand(NutritionPageModel model)
		{
			Nutrition = model;
		}

		private void OnLoadChartCommandError(Exception exception)
		{
			Nutrition = null;			
		}


        private void OnGroupSelectedUpdate(NutritionPageModel x)
        {
            FetchChart.Execute().Subscribe(_ => { }, _ => { });
        }

        private void OnGroupInitialized(NutritionPageModel x)
        {
            // A null InitialGroupId converts to 0, and if no group matches, SelectedItem becomes
            // null.
            SelectedItem = x.Groups.Groups.FirstOrDefault(e => e.GroupId == Convert.ToInt32(InitialGroupId));
            FetchChart.Execute().Subscribe(_ => { }, _ => { });
        }
        #endregion
    }
}
