/*
 * Loads how behaviour changes around a named event over the last PeriodInMonths months, 12 unless
 * changed, and feeds the result to the chart model. FetchChart always calls the API through
 * RequestBehaviourAsync. LoadChart goes through Akavache's local-machine cache and only calls the
 * same method when no fresh entry exists. RequestBehaviourAsync writes every result it gets back
 * to the cache with a one-hour expiry, so both commands refresh the entry LoadChart reads.
 * FetchChart errors are logged, while LoadChart errors are shown in a dialog.
 */
#region

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

#endregion

namespace BradaRio.ViewModels
{
    public class BehaviourAroundEventViewModel : ReactiveObject, IChartViewModel<BehaviorAroundEventPageModel>,
                                                 IEnableLogger
    {
        private readonly string _eventName;
        private readonly BehaviourAroundEventChartModel _model;


        [Reactive] public string Title { get; private set; }

        [Reactive] public string Icon { get; private set; }

        [Reactive] public int PeriodInMonths { get; set; }

        [Reactive] public BehaviorAroundEventPageModel Behaviour { get; set; }

        public string EventName => _eventName;

        public BehaviourAroundEventChartModel ChartModel => _model;

        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        public ReactiveCommand<Unit, BehaviorAroundEventPageModel> FetchChart { get; }

        System.Windows.Input.ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, BehaviorAroundEventPageModel> LoadChart { get; }


        /// <summary>
        /// Including the period and event name gives each combination its own entry; with 12 months
        /// the key reads "BehaviourAroundEventChartModel-BehaviourEvents-12month-" followed by the
        /// event name.
        /// </summary>
        private string BehaviourAroundEventCacheKey =>
            $"{_model.GetType().Name}-BehaviourEvents-{PeriodInMonths}month-{_eventName}";


        /// <summary>
        /// One tuple assignment sets the event name, title, icon, a chart model bound to the same
        /// event, and the default 12-month period.
        /// </summary>
        public BehaviourAroundEventViewModel(string eventName, string title, string icon)
        {
            (_eventName, Title, Icon, _model, PeriodInMonths) =
            (eventName, title, icon, new BehaviourAroundEventChartModel(eventName), 12);
            FetchChart = ReactiveCommand.CreateFromTask(RequestBehaviourAsync);
            FetchChart.ThrownExceptions.Subscribe(UpdateChartOnException);
            FetchChart.Subscribe(UpdateChartOnSuccess);
            // GetOrFetchObject returns the cached page while it is unexpired, and otherwise runs
            // RequestBehaviourAsync and stores its result for one hour.
            LoadChart = ReactiveCommand.CreateFromObservable(() =>
                Akavache.BlobCache.LocalMachine.GetOrFetchObject(BehaviourAroundEventCacheKey, RequestBehaviourAsync, DateTimeOffset.Now.AddHours(1)));
            LoadChart.ThrownExceptions.Subscribe(LoadBehaviourEventsOnException);
            LoadChart.Subscribe(LoadBehaviourEventsOnSuccess);
        }

        /// <summary>
        /// The window runs from PeriodInMonths months before now up to now; for example 12 yields
        /// one year back. Both ends are formatted with RxPatterns.ApiDate.
        /// </summary>
        private async Task<BehaviorAroundEventPageModel> RequestBehaviourAsync()
        {
            var api = await ModuleLocator.ModuleLocator.Service;
            var now = DateTimeOffset.Now;
            var page = await api.GetBehaviorAroundEvent(_eventName, RxPatterns.ApiDate(now.AddMonths(-PeriodInMonths)), RxPatterns.ApiDate(now));
            // Caching here, rather than only in LoadChart, lets a FetchChart result also serve
            // later LoadChart calls.
            await Akavache.BlobCache.LocalMachine.InsertObject(BehaviourAroundEventCacheKey, page, DateTimeOffset.Now.AddHours(1));
            return page;
        }

        private void SetTitleAndIcon() => (Title, Icon) = (Title, Icon);


        private void UpdateChartOnException(Exception exception) =>
            this.Log()
                .Info($"Behaviour Exception {exception.Message}");

        /// <summary>
        /// A null page passes null on to SetBehaviour.
        /// </summary>
        private void UpdateChartOnSuccess(BehaviorAroundEventPageModel behaviour)
        {
            Behaviour = behaviour;
            _model.SetBehaviour(Behaviour?.BehaviorsAroundEvent);
        }

        /// <summary>
        /// Shows the same text that BehaviourAroundEventCacheKey builds.
        /// </summary>
        private void ShowAlert()
        {
            UserDialogs.Instance.ShowInfo(
                $"{_model.GetType().Name}-BehaviourEvents-{PeriodInMonths}month-{_eventName}");
        }

        private void LoadBehaviourEventsOnException(Exception exception) =>
            UserDialogs.Instance.ShowError(exception.Message);


        /// <summary>
        /// Same update as UpdateChartOnSuccess, used for results that arrive through the cache
        /// path.
        /// </summary>
        private void LoadBehaviourEventsOnSuccess(BehaviorAroundEventPageModel behaviour)
        {
            Behaviour = behaviour;
            ChartModel.SetBehaviour(Behaviour?.BehaviorsAroundEvent);
        }
    }
}
