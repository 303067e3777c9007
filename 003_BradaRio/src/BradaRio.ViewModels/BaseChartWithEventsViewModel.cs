using System.Threading.Tasks;
using BradaRio.ChartModels;
using BradaRio.Infrastructure.Shared;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Utilities.Cache;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class BaseChartWithEventsViewModel<TChartModel> : ReactiveObject
        where TChartModel: BaseChartModelWithCowEvents, new()
    {
        readonly TChartModel _chartModel = new TChartModel();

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

        [Reactive]
        public AnimalModel Animal { set => _animal = value; }

        [Reactive]
        public CowEventsPageModel Events { get; private set; }

        [Reactive]
        public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel => _chartModel;

        protected string CowEventsCacheKey { get; }
        protected string GroupEventsCacheKey { get; }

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
            var cache = RxPatterns.BlobCache.LocalMachine;
            var authService = ModuleLocator.ModuleLocator.Services.AuthorizationService;

            CowEventsCacheKey = $"cow_events_{_chartModel.AnimalId}_{daysHistory.TotalMinutes}";
            GroupEventsCacheKey = $"group_events_{daysHistory.TotalMinutes}";

            var today = DateTimeOffset.Now;

            Events = jsonService.Load<CowEventsPageModel>(CowEventsCacheKey, out var ignored1) ?? new CowEventsPageModel();
            GroupEvents = jsonService.Load<GroupEventsPageModel>(GroupEventsCacheKey, out var ignored2) ?? new GroupEventsPageModel();
            
            _fetchCowEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var api = await service;
                    var authorization = await authService.AuthorizationAsync;
                    return await api.GetCowEventsAsync(authorization, _animal.AnimalID, today.Subtract(daysHistory), today).ConfigureAwait(true);
                });
            
            _fetchCowEvents.ThrownExceptions.Subscribe(exception => this.Log().ErrorException(CowEventsCacheKey, exception));
            
            _loadCowEvents = ReactiveCommand.CreateFromTask(
                async () => 
                {
                    if (!RxPatterns.IsConnected)
                    {
                        return await Task.FromException<CowEventsPageModel>(new Exception("not connected")).ConfigureAwait(true);
                    }
                    var model = await cache.GetOrFetchObject(CowEventsCacheKey, FetchCowEvents.Execute().ToTask, DateTimeOffset.MaxValue);
                    if (!jsonService.Compare(CowEventsCacheKey, model))
                    {
                        jsonService.Save(CowEventsCacheKey, model);
                        return model;
                    }
                    return await Task.FromResult<CowEventsPageModel>(null).ConfigureAwait(true);
                });
            
            LoadCowEvents.ThrownExceptions.Subscribe(exception => jsonService.Save(CowEventsCacheKey, Events));
            
            LoadCowEvents.Subscribe(
                model =>
                {
                    if (Compare.Object(model, Events)) 
                        Events = model;
                }, 
                exception => this.Log().ErrorException(CowEventsCacheKey, exception)
            );
            
            _fetchGroupEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var api = await service;
                    var authorization = await authService.AuthorizationAsync;
                    
                    return await api.GetGroupEventsAsync(authorization, today.Subtract(daysHistory), today).ConfigureAwait(true);
                });
            
            _fetchGroupEvents.ThrownExceptions.Subscribe(exception => this.Log().ErrorException(GroupEventsCacheKey, exception));
            
            _loadGroupEvents = ReactiveCommand.CreateFromTask(
                async () => 
                {
                    if (!RxPatterns.IsConnected)
                    {
                        return await Task.FromException<GroupEventsPageModel>(new Exception("not connected")).ConfigureAwait(true);
                    }
                    var model = await cache.GetOrFetchObject(GroupEventsCacheKey, FetchGroupEvents.Execute().ToTask, DateTimeOffset.MaxValue);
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
                    if (Compare.Object(model, GroupEvents))
                        GroupEvents = model;
                },
                exception => this.Log().ErrorException(GroupEventsCacheKey, exception)
            );
            
            var authorizationService = ModuleLocator.ModuleLocator.Services.AuthorizationService;
            
            _fetchEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    if (await authorizationService.CheckAuthorizationAsync())
                    {
                        await Task.WhenAll(_fetchCowEvents.Execute().ToTask(), _fetchGroupEvents.Execute().ToTask());
                    }
                });
            
            _fetchEvents.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().ErrorException(CowEventsCacheKey, exception);
                this.Log().ErrorException(GroupEventsCacheKey, exception);
            });
            
            _loadEvents = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    if (await authorizationService.CheckAuthorizationAsync())
                    {
                        await Task.WhenAll(_loadCowEvents.Execute().ToTask(), _loadGroupEvents.Execute().ToTask());
                    }
                });
            
            _loadEvents.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().ErrorException(CowEventsCacheKey, exception);
                this.Log().ErrorException(GroupEventsCacheKey, exception);
            });

            Evsanix.Timer(TimeSpan.FromMilliseconds(250)).InvokeCommand(_loadEvents);
            Evsanix.Interval(TimeSpan.FromMinutes(2.5)).InvokeCommand(_loadEvents);
        }
    }
}
