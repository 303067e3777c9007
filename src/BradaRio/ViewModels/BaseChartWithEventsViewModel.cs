/*
 * Loads the event history of one animal and of its group for a chart, covering the span from
 * daysHistory ago until now, and feeds both into ChartModel. Setting Animal first shows the copies
 * saved by the JSON service, then runs LoadEvents, which also runs 250 ms after construction and
 * every 2.5 minutes. Each Load command goes through the Akavache cache, which calls the matching
 * Fetch command against the API only when its entry has expired. A Load command returns a result
 * only when that result differs from the saved copy. Any change to Events or GroupEvents pushes
 * both lists into the chart model.
 */
using System.Threading.Tasks;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Akavache;

namespace BradaRio.ViewModels
{
    public class BaseChartWithEventsViewModel<TChartModel> : ReactiveObject, IDisposable
        where TChartModel: BaseChartModelWithCowEvents, new()
    {
        /// <summary>
        /// Created by the parameterless constructor that the type constraint requires; a subclass
        /// may replace it through ChartModel, and the event subscription reads the field each time,
        /// so the replacement is used.
        /// </summary>
        TChartModel _chartModel = new TChartModel();
        /// <summary>
        /// Length of the requested history, which ends now; it is also part of both cache keys.
        /// </summary>
        readonly TimeSpan _daysHistory;

        private readonly ReactiveCommand<Unit, Unit> _fetchEvents;
        private readonly ReactiveCommand<Unit, CowEventsPageModel> _fetchCowEvents;
        private readonly ReactiveCommand<Unit, GroupEventsPageModel> _fetchGroupEvents;

        private readonly ReactiveCommand<Unit, Unit> _loadEvents;
        private readonly ReactiveCommand<Unit, CowEventsPageModel> _loadCowEvents;
        private readonly ReactiveCommand<Unit, GroupEventsPageModel> _loadGroupEvents;

        readonly IBradaRioApiServiceFactory _service;
        private AnimalModel _animal;
        private CowEventsPageModel _events;
        private GroupEventsPageModel _groupEvents;
        /// <summary>
        /// The 2.5-minute reload, which is the subscription that Dispose ends.
        /// </summary>
        private readonly IDisposable _loadEventsInterval;

        public AnimalModel Animal { get => _animal; set => this.RaiseAndSetIfChanged(ref _animal, value); }

        [Reactive]
        public CowEventsPageModel Events { get; private set; }

        [Reactive]
        public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel { get => _chartModel; protected set => this.RaiseAndSetIfChanged(ref _chartModel, value); }

        /// <summary>
        /// Keys differ per animal and per history length. For example, AnimalID 42 with seven days
        /// gives cow_events_42_10080, so charts with other spans keep separate cache entries.
        /// </summary>
        protected string CowEventsCacheKey => $"cow_events_{_animal?.AnimalID}_{_daysHistory.TotalMinutes}";
        protected string GroupEventsCacheKey => $"group_events_{_animal?.AnimalID}_{_daysHistory.TotalMinutes}";

        public ReactiveCommand<Unit, Unit> FetchEvents => _fetchEvents;
        public ReactiveCommand<Unit, CowEventsPageModel> FetchCowEvents => _fetchCowEvents;
        public ReactiveCommand<Unit, GroupEventsPageModel> FetchGroupEvents => _fetchGroupEvents;

        public ReactiveCommand<Unit, Unit> LoadEvents => _loadEvents;
        public ReactiveCommand<Unit, CowEventsPageModel> LoadCowEvents => _loadCowEvents;
        public ReactiveCommand<Unit, GroupEventsPageModel> LoadGroupEvents => _loadGroupEvents;

        protected BaseChartWithEventsViewModel(TimeSpan daysHistory)
        {
            var service = ModuleLocator.ModuleLocator.Service;
            var jsonService = ModuleLocator.ModuleLocator.JsonService;
            var cache = Akavache.BlobCache.LocalMachine;
            var authService = ModuleLocator.ModuleLocator.Services.AuthorizationService;

            _daysHistory = daysHistory;

            // Registered before the load trigger below, so the saved copies, or empty models when
            // none exist, show at once while the network load runs.
            this.WhenAnyValue(x => x.Animal).Where(animal => animal != null).Subscribe(animal =>
            {
                Events = jsonService.Load<CowEventsPageModel>(CowEventsCacheKey, out var ignored1) ?? new CowEventsPageModel();
                GroupEvents = jsonService.Load<GroupEventsPageModel>(GroupEventsCacheKey, out var ignored2) ?? new GroupEventsPageModel();
            });
            
            // Asks the API for the animal's events from now minus daysHistory until now, once the
            // service and authorization are ready. It reads _animal, so Animal must be set before
            // this runs.
            _fetchCowEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var api = await service;
                    await authService.IsLoadedTask;
                    var today = DateTimeOffset.Now;
                    return await api.GetAnimalEvents(_animal.AnimalID, RxPatterns.ApiDate(today.Subtract(daysHistory)), RxPatterns.ApiDate(today)).ConfigureAwait(true);
                });
            
            _fetchCowEvents.ThrownExceptions.Subscribe(exception => this.Log().ErrorException(CowEventsCacheKey, exception));
            // A successful fetch sets Events directly, even when it runs through LoadCowEvents.
            _fetchCowEvents.Subscribe(model => Events = model);
            
            // Fails at once when RxPatterns.IsConnected is false. Otherwise the cache returns its
            // entry while it is younger than 2.5 minutes and calls FetchCowEvents only once the
            // entry has expired. The result is saved and returned only if it differs from the JSON
            // service's copy; otherwise null is returned.
            _loadCowEvents = ReactiveCommand.CreateFromTask(
                async () => 
                {
                    if (!RxPatterns.IsConnected)
                    {
                        return await Task.FromException<CowEventsPageModel>(new Exception("not connected")).ConfigureAwait(true);
                    }
                    var model = await cache.GetOrFetchObject(CowEventsCacheKey, FetchCowEvents.Execute().ToTask, DateTimeOffset.Now.AddMinutes(2.5));
                    if (!jsonService.Compare(CowEventsCacheKey, model))
                    {
                        jsonService.Save(CowEventsCacheKey, model);
                        return model;
                    }
                    return await Task.FromResult<CowEventsPageModel>(null).ConfigureAwait(true);
                });
            
            // On failure, e.g. when not connected, the events currently shown are saved as the
            // stored copy.
            LoadCowEvents.ThrownExceptions.Subscribe(exception => jsonService.Save(CowEventsCacheKey, Events));
            
            LoadCowEvents.Subscribe(
                model =>
                {
                    // Null means nothing changed, so the events already shown stay.
                    if (model != null) 
                        Events = model;
                }, 
                exception => this.Log().ErrorException(CowEventsCacheKey, exception)
            );
            
            // Works like the cow events fetch, but for the animal's group events, and sets
            // GroupEvents.
            _fetchGroupEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var api = await service;
                    await authService.IsLoadedTask;
                    var today = DateTimeOffset.Now;
                    return await api.GetAnimalGroupEvents(_animal.AnimalID, RxPatterns.ApiDate(today.Subtract(daysHistory)), RxPatterns.ApiDate(today)).ConfigureAwait(true);
                });
            
            _fetchGroupEvents.ThrownExceptions.Subscribe(exception => this.Log().ErrorException(GroupEventsCacheKey, exception));
            _fetchGroupEvents.Subscribe(model => GroupEvents = model);
            
            // Follows the same flow as LoadCowEvents, for group events.
            _loadGroupEvents = ReactiveCommand.CreateFromTask(
                async () => 
                {
                    if (!RxPatterns.IsConnected)
                    {
                        return await Task.FromException<GroupEventsPageModel>(new Exception("not connected")).ConfigureAwait(true);
                    }
                    var model = await cache.GetOrFetchObject(GroupEventsCacheKey, FetchGroupEvents.Execute().ToTask, DateTimeOffset.Now.AddMinutes(2.5));
                    if (!jsonService.Compare(GroupEventsCacheKey, model))
                    {
                        jsonService.Save(GroupEventsCacheKey, model);
                        return model;
                    }
                    return await Task.FromResult<GroupEventsPageModel>(null).ConfigureAwait(true);
                });
            
            LoadGroupEvents.ThrownExceptions.Subscribe(exception => jsonService.Save(GroupEventsCacheKey, GroupEvents));

            LoadGroupEvents.Subscribe(
                model =>
                {
                    if (model != null)
                        GroupEvents = model;
                },
                exception => this.Log().ErrorException(GroupEventsCacheKey, exception)
            );
            
            var authorizationService = ModuleLocator.ModuleLocator.Services.AuthorizationService;
            
            // Fetches both event sets straight from the API in parallel, bypassing the cache. It
            // does nothing unless the awaited authorization result is true and an animal is set.
            _fetchEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    if (await authorizationService.IsLoadedTask && _animal != null)
                    {
                        await Task.WhenAll(_fetchCowEvents.Execute().ToTask(), _fetchGroupEvents.Execute().ToTask());
                    }
                });
            
            _fetchEvents.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().ErrorException(CowEventsCacheKey, exception);
                this.Log().ErrorException(GroupEventsCacheKey, exception);
            });
            
            // Cache-backed counterpart of FetchEvents that runs both loads in parallel; the timers
            // and Animal changes trigger this one.
            _loadEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    if (await authorizationService.IsLoadedTask && _animal != null)
                    {
                        await Task.WhenAll(_loadCowEvents.Execute().ToTask(), _loadGroupEvents.Execute().ToTask());
                    }
                });
            
            _loadEvents.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().ErrorException(CowEventsCacheKey, exception);
                this.Log().ErrorException(GroupEventsCacheKey, exception);
            });

            // Fires on subscription and whenever either model changes, passing null lists while a
            // model is null. Each time, the chart gets the animal number and both lists.
            this.WhenAnyValue(x => x.Events, x => x.GroupEvents).Subscribe(e =>
            {
                _chartModel.AnimalNumber = _animal?.AnimalNr;
                _chartModel.AddEvents(e.Item1?.CowEvents, e.Item2?.GroupEvents);
            });
            // Each non-null Animal starts a load; InvokeCommand skips it while a load is already
            // running.
            this.WhenAnyValue(x => x.Animal).Where(animal => animal != null).Select(_ => Unit.Default).InvokeCommand(_loadEvents);
            // Runs one load 250 ms after construction; it does nothing if no animal has been set
            // by then.
            Observable.Timer(TimeSpan.FromMilliseconds(250)).Select(_ => Unit.Default).InvokeCommand(_loadEvents);
            _loadEventsInterval = Observable.Interval(TimeSpan.FromMinutes(2.5)).Select(_ => Unit.Default).InvokeCommand(_loadEvents);
        }

        // The events stop loading when the chart's page is gone.
        public virtual void Dispose() => _loadEventsInterval.Dispose();
    }
}
