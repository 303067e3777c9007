/*
 * Fetches a group's events over a fixed look-back window and hands them to a chart model that is
 * built with the type argument's parameterless constructor. Both commands make the same request
 * through the service factory. A failure inside the request shows its message in a dialog and
 * returns the empty page model, so that model still reaches UpdateChartOnSuccess. Group must be
 * set before either command runs, because the request reads Group.Id.
 */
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
using Splat;

#endregion

namespace BradaRio.ViewModels
{
    public class
        BaseChartWithGroupEventsViewModel<TChartModel> : ReactiveObject
        where TChartModel : BaseChartModelWithGroupEvents, new()
    {
        private TChartModel _model;
        private readonly IBradaRioApiServiceFactory _service;

        [Reactive] public GroupModel Group { get; set; }

        [Reactive] public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel { get => _model; protected set => this.RaiseAndSetIfChanged(ref _model, value); }


        /// <summary>
        /// Combines the chart model's runtime type name with the group id, and so needs Group to be
        /// non-null.
        /// </summary>
        private string GroupEventsCacheKey => $"{_model.GetType().Name}-GroupEvents-{Group.Id}";


        public ReactiveCommand<Unit, GroupEventsPageModel> FetchGroupEvents { get; }

        public ReactiveCommand<Unit, GroupEventsPageModel> LoadGroupEvents { get; }


        /// <summary>
        /// daysHistory sets the window: TimeSpan.FromDays(7) requests events from seven days before
        /// the current local time up to now.
        /// </summary>
        protected BaseChartWithGroupEventsViewModel(TimeSpan daysHistory)
        {
            _model = new TChartModel();
            _service = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            LoadGroupEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    var service = await this._service.GetInstance();
                    var historyFrom = DateTime.Now.Subtract(daysHistory);
                    return await service.GetGroupEvents(Group.Id, RxPatterns.ApiDate(historyFrom), RxPatterns.ApiDate(DateTime.Now));
                }
                catch (Exception e)
                {
                    // The error is reported here and swallowed, so ThrownExceptions only sees
                    // failures that escape this handler.
                    UserDialogs.Instance.ShowError(e.Message);
                    return GroupEventsPageModel.EmptyModel;
                }
            });
            // Exceptions that escape the command are written to the console; successful results
            // replace the chart's events.
            LoadGroupEvents.ThrownExceptions.Subscribe(UpdateChartOnException);
            LoadGroupEvents.Subscribe(UpdateChartOnSuccess);
            // Makes the same request as LoadGroupEvents, except that the final await uses
            // ConfigureAwait(false).
            FetchGroupEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    var service = await this._service.GetInstance();
                    var historyFrom = DateTime.Now.Subtract(daysHistory);
                    return await service.GetGroupEvents(Group.Id, RxPatterns.ApiDate(historyFrom), RxPatterns.ApiDate(DateTime.Now))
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

        /// <summary>
        /// Clears the chart first so that repeated loads replace the earlier events instead of
        /// adding to them; a null page passes null to AddEvents.
        /// </summary>
        private void UpdateChartOnSuccess(GroupEventsPageModel events)
        {
            GroupEvents = events;
            _model.ClearEvents();
            _model.AddEvents(GroupEvents?.GroupEvents);
        }
    }
}
