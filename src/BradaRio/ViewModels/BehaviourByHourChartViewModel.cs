/*
 * Loads an animal's hourly behaviour for a window of about two days and feeds it to a chart model.
 * LoadChart and FetchChart can execute only while Animal is non-null, because their canExecute
 * observable tracks Animal through WhenAnyValue. Each command catches request errors, shows them
 * in a dialog and returns the empty page model. Every result then goes to UpdateChartOnSuccess,
 * which stores the page, sets the chart data and announces ChartModel as changed. Exceptions that
 * escape a command are logged.
 */
#region

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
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
    public class BehaviourByHourChartViewModel : ReactiveObject, IChartViewModel<BehaviourPageModel>
    {
        /// <summary>
        /// The backing fields are assigned through RaiseAndSetIfChanged, so replacing a command or
        /// the chart model notifies bindings.
        /// </summary>
        private ReactiveCommand<Unit, BehaviourPageModel> _fetchBehaviour;
        private ReactiveCommand<Unit, BehaviourPageModel> _loadBehaviour;
        private BehaviourByHourChartModel _model;


        [Reactive] public string Title { get; set; }

        [Reactive] public string Icon { get; set; }

        [Reactive] public AnimalModel Animal { get; set; }

        [Reactive] public BehaviourPageModel Behaviour { get; private set; }

        public ReactiveCommand<Unit, BehaviourPageModel> FetchChart
        {
            get => _fetchBehaviour;
            private set => this.RaiseAndSetIfChanged(ref _fetchBehaviour, value);
        }

        /// <summary>
        /// Exposes the typed command through the interface as a plain ICommand.
        /// </summary>
        ICommand
            IChartViewModel.
            FetchChart =>
            FetchChart;

        public ReactiveCommand<Unit, BehaviourPageModel> LoadChart
        {
            get => _loadBehaviour;
            private set => this.RaiseAndSetIfChanged(ref _loadBehaviour, value);
        }

        BradaRio.ChartModels.BaseChartModel IChartViewModel.ChartModel => ChartModel;

        public BehaviourByHourChartModel ChartModel
        {
            get => _model;
            private set => this.RaiseAndSetIfChanged(ref _model, value);
        }

        /// <summary>
        /// Reads Animal.IdAnimal, so Animal must be set.
        /// </summary>
        private string CacheKey => $"{_model.GetType().Name}-Behaviour-{Animal.IdAnimal}";


        public BehaviourByHourChartViewModel(AnimalModel animalToShow)
        {
            this.Animal = animalToShow;
            _model = new BehaviourByHourChartModel();
            // Uses Animal?.IdAnimal ?? 0, which requests id 0 if Animal is null when the body
            // runs.
            LoadChart = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    var service = await ModuleLocator.ModuleLocator.Service;
                    // The start is midnight UTC two days before today: at 10:00 UTC it covers two
                    // whole days plus ten hours. The end uses local DateTime.Now.
                    var historyFrom = DateTime.UtcNow.Date.AddDays(-2);
                    return await service.GetAnimalBehaviourByHour(Animal?.IdAnimal ?? 0, RxPatterns.ApiDate(historyFrom), RxPatterns.ApiDate(DateTime.Now));
                }
                catch (Exception e)
                {
                    UserDialogs.Instance.ShowError(e.Message);
                    return BehaviourPageModel.EmptyModel;
                }
            }, this.WhenAnyValue(x => x.Animal)
                     .Select(animal => animal != null));

            LoadChart.ThrownExceptions.Subscribe(UpdateChartOnException);
            LoadChart.Subscribe(UpdateChartOnSuccess);

            // Matches LoadChart except that it reads Animal.IdAnimal without a null check and
            // awaits with ConfigureAwait(false).
            FetchChart = ReactiveCommand.CreateFromTask(async () =>
                                                        {
                                                            try
                                                            {
                                                                var historyFrom = DateTime.UtcNow.Date.AddDays(-2);
                                                                var service =
                                                                    await ModuleLocator.ModuleLocator.Service;
                                                                return await service.GetAnimalBehaviourByHour(Animal.IdAnimal, RxPatterns.ApiDate(historyFrom), RxPatterns.ApiDate(DateTime.Now))
                                                                                    .ConfigureAwait(false);
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                UserDialogs.Instance.ShowError(e.Message);
                                                                return BehaviourPageModel.EmptyModel;
                                                            }
                                                        }, this.WhenAnyValue(x => x.Animal)
                                                                 .Select(animal => animal != null));
            FetchChart.ThrownExceptions.Subscribe(UpdateChartOnException);
            FetchChart.Subscribe(UpdateChartOnSuccess);
        }

        private void UpdateChartOnException(Exception exception) =>
            LogHost.Default.Error($"Behaviour Exception {exception.Message}");

        /// <summary>
        /// A null page or null Behaviour list becomes an empty list, so the chart is cleared rather
        /// than given null.
        /// </summary>
        private void UpdateChartOnSuccess(BehaviourPageModel model)
        {
            Behaviour = model;
            ChartModel?.SetData(model?.Behaviour ?? new System.Collections.Generic.List<BehaviourModel>());
            // SetData changes the same chart model instance, so RaiseAndSetIfChanged would not
            // fire; raising the property explicitly makes bound views redraw.
            this.RaisePropertyChanged(nameof(ChartModel));
        }

        /// <summary>
        /// Shows the activity and ruminating record counts from the page, with the animal's id.
        /// </summary>
        private void ShowAlert(BehaviourPageModel x) =>
            UserDialogs.Instance.ShowInfo(
                $"{DateTime.Now} BehaviourModel Executed\r\n{x.Data.ActivitiesData.Count} Actitvity records\r\n{x.Data.RuminatingData.Count} Ruminating records {this.Animal.IdAnimal}");

        /// <summary>
        /// Same message as ShowAlert, labelled as an error.
        /// </summary>
        private void ShowAlertError(BehaviourPageModel x) =>
            UserDialogs.Instance.ShowInfo(
                $"{DateTime.Now} BehaviourModel Error\r\n{x.Data.ActivitiesData.Count} Actitvity records\r\n{x.Data.RuminatingData.Count} Ruminating records {this.Animal.IdAnimal}");
    }
}
