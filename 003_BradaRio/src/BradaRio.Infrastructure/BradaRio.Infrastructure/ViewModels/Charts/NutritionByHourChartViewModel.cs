using System;
using System.Net;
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

		string CacheKey => $"nutrition:{_authorizationService.ContactId}:{_chartRangeFormViewModel.StartOfPeriod}:{_activeGroupsViewModel.GroupIds[0]}";

		BaseChartModel IChartViewModel.ChartModel => ChartModel;

		#region events

		void ParseFormAndRefreshChart()
		{
			FetchChart.Execute(System.Reactive.Unit.Default);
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
			ChartModel = new NutritionByHourChartModel(Nutrition);
			Task.Run(() => _localStorageService.PutAsync(CacheKey, Nutrition));
		}

		void HandleNewModel(NutritionPageModel model)
		{
			ChartModel = new NutritionByHourChartModel(model == null ? Nutrition : model);
		}

		void HandleFetchChartExceptionFromCacheOrApi(Exception exception)
		{
			if (exception is WebException webException && webException.Status == WebExceptionStatus.ConnectFailure)
			{
				LoadChart.Execute(System.Reactive.Unit.Default);
			}
			else
			{
				MessagingCenter.Send(UserDialogs.Instance, ExceptionEvents.InternetConnection);
			}
		}

		void HandleInternetConnection(NutritionPageModel x)
		{
			if (x == null) return;

			Task.Run(() =>
			{
				x.LastSynchronisation = $"({_translateExtension.Resolve(TranslationKeys.Offline)} : {x.LastSynchronisation})";
				Nutrition = x;
			});
		}

		void HandleOffline(NutritionPageModel x)
		{
			Task.Run(() =>
			{
				x.LastSynchronisation = $"({_translateExtension.Resolve(TranslationKeys.Catching)} : {x.LastSynchronisation})";
				Nutrition = x;
			});
		}

		#endregion
	}
}
