#region

using System;
using System.Reactive;
using System.Reactive.Linq;
using Acr.UserDialogs;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

#endregion

namespace BradaRio.ViewModels
{
    public class
        BaseChartWithGroupEventsViewModel<TChartModel> : ReactiveObject
        where TChartModel : BaseChartModelWithGroupEvents, new()
    {
        private readonly TChartModel _model;
        private readonly IBradaRioApiServiceFactory _service;

        [Reactive] public GroupModel Group { get; set; }

        [Reactive] public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel => _model;


        private string GroupEventsCacheKey => $"{_model.GetType().Name}-GroupEvents-{Group.Id}";


        public ReactiveCommand<Unit, GroupEventsPageModel> FetchGroupEvents { get; }

        public ReactiveCommand<Unit, GroupEventsPageModel> LoadGroupEvents { get; }


        protected BaseChartWithGroupEventsViewModel(TimeSpan daysHistory)
        {
            _model = new TChartModel();
            LoadGroupEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    var service = await this._service.GetServiceAsync();
                    var historyFrom = DateTime.Now.Subtract(daysHistory);
                    return await service.GetGroupEvents(Group.Id, _model.GroupEvents, historyFrom);
                }
                catch (Exception e)
                {
                    UserDialogs.Instance.ShowError(e.Message);
                    return GroupEventsPageModel.EmptyModel;
                }
            });
            LoadGroupEvents.ThrownExceptions.Subscribe(UpdateChartOnException);
            LoadGroupEvents.Subscribe(UpdateChartOnSuccess);
            FetchGroupEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    var service = await this._service.GetServiceAsync();
                    var historyFrom = DateTime.Now.Subtract(daysHistory);
                    return await service.GetGroupEvents(Group.Id, _model.GroupEvents, historyFrom)
                                        .ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    UserDialogs.Instance.ShowError(e.Message);
                    return GroupEventsPageModel.EmptyModel;
                }
            });
            FetchGroupEvents.ThrownExceptions.Subscribe(UpdateChartOnException);
            FetchGroupEvents.Subscribe(UpdateChartOnSuccess);
        }


        private void UpdateChartOnException(Exception exception) =>
            Console.WriteLine($"GroupEvents Exception {exception.Message}");

        private void UpdateChartOnSuccess(GroupEventsPageModel events)
        {
            GroupEvents = events;
            _model.Update(GroupEvents?.Data);
        }
    }
}
