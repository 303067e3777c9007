/*
 * Loads and displays an animal's temperature chart. LoadChart first reads the local Akavache cache
 * and, on any error there, runs FetchChart. FetchChart pulls the last week from the API and caches
 * it for an hour. Results from both commands meet in one main-thread subscription that stores the
 * model and rebuilds the chart, while errors set an error title and icon. After Dispose, the
 * disposed flag stops the loading indicator and chart updates from touching the view.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class TemperatureChartViewModel : BaseChartWithEventsViewModel<TemperatureChartModel>, IChartViewModel<TemperaturePageModel>, IChartViewModel, IDisposable
    {
        [Reactive]
        public string Title { get; set; }
        
        [Reactive]
        public string Icon { get; set; }
        
        [Reactive]
        public TemperaturePageModel Temperature { get; private set; }

        public ReactiveCommand<Unit, TemperaturePageModel> FetchChart { get; private set; }
        ICommand IChartViewModel.FetchChart => FetchChart;
        public ReactiveCommand<Unit, TemperaturePageModel> LoadChart { get; private set; }
        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        private readonly AnimalModel _animal;
        private readonly TranslationSource _translation = new TranslationSource();
        private bool _disposed;

        [Reactive]
        public bool IsLoading { get; private set; }

        [Reactive]
        public DateTime? EventsStart { get; private set; }

        [Reactive]
        public DateTime? EventsEnd { get; private set; }

        public TemperatureChartViewModel(AnimalModel animal) : base(TimeSpan.FromDays(7))
        {
            _animal = animal;
            Animal = animal;

            FetchChart = ReactiveCommand.CreateFromTask(async () =>
            {
                ShowLoadingIndicator();
                var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
                // If today is day D, this asks for dates D−7 through D+1, so today's readings are
                // included.
                var model = await api.GetAnimalTemperature(_animal.Id, DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                // The cached copy expires after one hour, after which LoadChart falls through to
                // FetchChart again.
                await BlobCache.LocalMachine.InsertObject(CacheKey, model, TimeSpan.FromHours(1));
                return model;
            });
            // Any cache failure, including a missing key, is replaced by a live fetch.
            LoadChart = ReactiveCommand.CreateFromObservable(() => BlobCache.LocalMachine.GetObject<TemperaturePageModel>(CacheKey)
                .Catch<TemperaturePageModel, Exception>(_ => FetchChart.Execute()));

            // Merging both commands means either path updates Temperature and the chart the same
            // way, on the UI thread.
            FetchChart.Merge(LoadChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(model =>
            {
                Temperature = model;
                UpdateChart(model);
            });
            // Fetch failures show the no-internet state, while other load failures show the
            // exception message.
            FetchChart.ThrownExceptions.Subscribe(HandleConnectionError);
            LoadChart.ThrownExceptions.Subscribe(HandleException);
        }

        public override void Dispose()
        {
            _disposed = true;
            base.Dispose();
        }

        /// <summary>
        /// EventsStart and EventsEnd are null until the first chart arrives, so the first key has
        /// empty date parts and later keys carry the chart's range in the current culture's "g"
        /// format.
        /// </summary>
        private string CacheKey => $"Temperature_{_animal.DeviceIdentifier}_{EventsStart:g}_{EventsEnd:g}";

        private async void RemoveCachedData()
        {
            await BlobCache.LocalMachine.Invalidate(CacheKey);
        }

        private void HandleConnectionError(Exception exception)
        {
            // Blocks for IsExecuting's current value and keeps the current display while the fetch
            // is still running.
            if (FetchChart.IsExecuting.FirstAsync().Wait())
            {
                return;
            }
            
            
            Title = _translation.GetTranslation("Temperature_InternetNotAvailable");
            Icon = "\uf6ff";
            IsLoading = false;
        }

        private void ShowLoadingIndicator()
        {
            // Skips title, icon and loading changes once the view-model is disposed.
            if(_disposed)
                return;
            
            Title = _translation.GetTranslation("Temperature_Title");
            Icon = "\uf2c9";
            IsLoading = true;
        }

        
        private void InitChart(TemperaturePageModel model)
        {
            // Flags an event when the current reading lies outside the model's min–max range.
            var isEvent = model.Temperature < model.MinValue || model.Temperature > model.MaxValue;
            this.IsLoading = false;
            Title = _translation.GetTranslation("Temperature_Title");
            this.Icon = "\uf2c9";
            // The chart is cleared, filled, given events and only then announced, so bindings
            // never see a half-built chart.
            ChartModel.Clear();
            ChartModel.Init(model);
            ChartModel.AddEvents(Events?.CowEvents, GroupEvents?.GroupEvents);
            this.RaisePropertyChanged(nameof(ChartModel));
            // OnChartEvents is 1 when the current reading is out of range, otherwise 0.
            ChartModel.OnChartEvents = isEvent ? 1 : 0;
        }

        private void HandleException(Exception exception)
        {
            Title = exception.Message;
            Icon = "\uf071";
            IsLoading = false;
        }
    
        private void UpdateChart(TemperaturePageModel x)
        {
            if(_disposed)
                return;
            
            InitChart(x);
            // The event range spans the first and last chart points; empty chart data leaves both
            // null.
            EventsStart = x.ChartData.FirstOrDefault()?.EventStart;
            EventsEnd = x.ChartData.LastOrDefault()?.EventEnd;
        }


        private sealed class TranslationSource
        {
            /// <summary>
            /// A key with no translation is shown as the key itself.
            /// </summary>
            public string GetTranslation(string key) => Translations.Translations.ResourceManager.GetString(key) ?? key;
        }
    }
}
