#region

using System;
using System.Reactive;
using System.Reactive.Linq;
using Acr.UserDialogs;
using BradaRio.ChartModels;
using BradaRio.Infrastructure.Extensions;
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


        private string BehaviourAroundEventCacheKey =>
            $"{_model.GetType().Name}-BehaviourEvents-{PeriodInMonths}month-{_eventName}";


        public BehaviourAroundEventViewModel(string eventName, string title, string icon) =>
            (_eventName, Title, Icon, _model, PeriodInMonths) =
            (eventName, title, icon, new BehaviourAroundEventChartModel(), 12);

        private void SetTitleAndIcon() => (Title, Icon) = (Title, Icon);


        private void UpdateChartOnException(Exception exception) =>
            this.Log()
                .Info($"Behaviour Exception {exception.Message}");

        private void UpdateChartOnSuccess(BehaviorAroundEventPageModel activity)
        {
            Behaviour = activity;
            _model.Update(Behaviour, _eventName);
        }

        private void ShowAlert()
        {
            var show =
                $"{_model.GetType().Name}-BehaviourEvents-{PeriodInMonths}month-{_eventName}";
            UserDialogs.Instance.ShowInfo(show);
        }

        private void LoadBehaviourEventsOnException(Exception exception) =>
            UserDialogs.Instance.ShowError(exception.Message);


        private void LoadBehaviourEventsOnSuccess(BehaviorAroundEventPageModel behaviour)
        {
            Behaviour = behaviour;
            ChartModel.Update(Behaviour);
        }
    }
}
