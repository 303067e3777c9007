/*
 * Shows one group's nutrition per hour over the last week, with a local cache to fall back on.
 * FetchChart asks the API for the data and, on success, publishes it as Nutrition, stores it in
 * the local machine cache and starts loading group events. If the fetch fails with anything other
 * than an ApiException, LoadChart reads that day's entry back from the cache, draws it and marks
 * it offline. API errors and cache failures are reported through MessagingCenter instead. Group
 * must be set before a fetch runs.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using BradaRio.ChartModels;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public class NutritionByHourChartViewModel : BaseChartWithGroupEventsViewModel<NutritionByHourChartModel>, IChartViewModel<NutritionPageModel>, IChartViewModel
	{
		[ReactiveAttribute]
		public string Title { get; set; }

		[ReactiveAttribute]
		public string Icon { get; set; }

		[ReactiveAttribute]
		public NutritionPageModel Nutrition { get; private set; }

		public ReactiveUI.ReactiveCommand<System.Reactive.Unit, NutritionPageModel> FetchChart { get; private set; }

		ICommand IChartViewModel.FetchChart => FetchChart;

		public ReactiveUI.ReactiveCommand<System.Reactive.Unit, NutritionPageModel> LoadChart { get; private set; }

		/// <summary>
		/// Keyed by group and today's date, so an entry cached yesterday is not found today; with
		/// no group the id part is empty.
		/// </summary>
		string CacheKey => $"nutrition:{Group?.Id}:{DateTime.Today:yyyy-MM-dd}";

		BaseChartModel IChartViewModel.ChartModel => ChartModel;

		// The hours of the last week, as far back as the group events.
		const int HistoryDays = 7;

		public NutritionByHourChartViewModel() : base(TimeSpan.FromDays(HistoryDays))
		{
			FetchChart = ReactiveCommand.CreateFromTask(async () =>
			{
				var api = await ModuleLocator.ModuleLocator.Service;
				// Asks for the seven days ending today: with HistoryDays 7 and today the 10th, the
				// range runs from the 4th to the 11th, one day past today. A null Group throws
				// here, and since that isn't an ApiException the cache is tried.
				return await api.GetNutritionByHour(Group.Id, RxPatterns.ApiDate(DateTime.Today.AddDays(1 - HistoryDays)), RxPatterns.ApiDate(DateTime.Today.AddDays(1)));
			});
			FetchChart.ThrownExceptions.Subscribe(HandleFetchChartExceptionFromCacheOrApi);
			// The page draws what a fetch brings (GetChartDataByHour); the cached data is drawn when the fetch fails.
			FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(x => { Nutrition = x; Akavache.BlobCache.LocalMachine.InsertObject(CacheKey, x); FetchGroupEvents.Execute().Subscribe(_ => { }, _ => { }); });
			LoadChart = ReactiveCommand.CreateFromObservable(() => Akavache.BlobCache.LocalMachine.GetObject<NutritionPageModel>(CacheKey));
			LoadChart.ThrownExceptions.Subscribe(HandleFetchChartException);
			// Draws the cached model first; the next subscriber then tags it as offline and
			// publishes it as Nutrition.
			LoadChart.Subscribe(HandleNewModel);
			LoadChart.Subscribe(HandleInternetConnection);
		}

		public NutritionByHourChartViewModel(GroupModel group) : this()
		{
			Group = group;
			Title = group?.Name;
		}

		public IObservable<NutritionPageModel> GetGroupNutritionChartsData() => FetchChart.Execute();

		public void GetChartDataByHour(NutritionPageModel nutritionPage) => HandleNewModel(nutritionPage);

		#region events

		void ParseFormAndRefreshChart()
		{
			FetchChart.Execute(System.Reactive.Unit.Default).Subscribe();
		}

		void HandleFetchChartException(Exception exception)
		{
			if (!(exception is ApiException))
			{
				MessagingCenter.Send(UserDialogs.Instance, ExceptionEvents.InternetConnection);
			}
			else
			{
				MessagingCenter.Send<IUserDialogs, Exception>(UserDialogs.Instance, ExceptionEvents.Handle, exception);
			}
		}

		void HandleNewModel()
		{
			ChartModel.SetNutritionData(Nutrition?.Overview ?? new System.Collections.Generic.List<GroupOverview>());
			Akavache.BlobCache.LocalMachine.InsertObject(CacheKey, Nutrition);
		}

		void HandleNewModel(NutritionPageModel model)
		{
			// A null model falls back to the current Nutrition, and if that is also null an empty
			// list is drawn.
			ChartModel.SetNutritionData((model == null ? Nutrition : model)?.Overview ?? new System.Collections.Generic.List<GroupOverview>());
		}

		void HandleFetchChartExceptionFromCacheOrApi(Exception exception)
		{
			if (!(exception is ApiException))
			{
				LoadChart.Execute(System.Reactive.Unit.Default).Subscribe(_ => { }, _ => { });
			}
			else
			{
				HandleFetchChartException(exception);
			}
		}

		void HandleInternetConnection(NutritionPageModel x)
		{
			if (x == null) return;

			Device.BeginInvokeOnMainThread(() =>
			{
				x.LastSynchronisation = $"({TranslationKeys.Offline} : {x.LastSynchronisation})";
				Nutrition = x;
			});
		}

		void HandleOffline(NutritionPageModel x)
		{
			Task.Run(() =>
			{
				x.LastSynchronisation = $"({TranslationKeys.Catching} : {x.LastSynchronisation})";
				Nutrition = x;
			});
		}

		#endregion
	}
}
