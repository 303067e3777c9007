/*
 * Loads one animal's behaviour data for the past week and feeds it into a reusable chart model.
 * LoadChart reads the local blob cache first and falls back to FetchChart's API call when that
 * read fails, while FetchChart always calls the API and rewrites the cache entry. Both commands
 * push their result into UpdateChartModel, which sets Behaviour and refills ChartModel, and any
 * exception either command throws ends up as the Title text.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Akavache;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Splat;

    using BradaRio.ChartModels;
    using BradaRio.Models;
    using BradaRio.Services;

    public class BehaviourChartViewModel : ReactiveObject,
        IChartViewModel<BehaviourPageModel>
    {
        #region Fields

        private ReactiveCommand<Unit, BehaviourPageModel> fetchChart;
        private ReactiveCommand<Unit, BehaviourPageModel> loadChart;
        private BehaviourChartModel chartModel;
        private string title;
        private string icon;
        private AnimalModel animal;
        private BehaviourPageModel behaviourPageToShow;

        #endregion

        public BehaviourChartViewModel(AnimalModel animalToShow)
        {
            this.Animal = animalToShow;

            FetchChart = ReactiveCommand.CreateFromTask(this.FetchChartExecute);
            LoadChart = ReactiveCommand.CreateFromTask(this.LoadChartExecute);

            // Without a ThrownExceptions subscriber, ReactiveUI hands command failures to its
            // default exception handler; here the error message replaces Title instead.
            LoadChart.ThrownExceptions.Subscribe(this.HandleLoadChartException);
            FetchChart.ThrownExceptions.Subscribe(this.HandleFetchChartException);
            // Each successful run emits its model here, so both commands end in UpdateChartModel.
            FetchChart.Subscribe(this.SendFetchedEvent);
            LoadChart.Subscribe(this.SendLoadedEvent);
        }

        #region Public properties

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }

        [Reactive]
        public AnimalModel Animal { get; set; }

        [Reactive]
        public BehaviourPageModel Behaviour { get; private set; }

        public ReactiveCommand<Unit, BehaviourPageModel> FetchChart { get; private set; }

        ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, BehaviourPageModel> LoadChart { get; private set; }

        #endregion

        #region Chart properties

        public BehaviourChartModel ChartModel { get; private set; }

        void SendFetchedEvent(BehaviourPageModel behaviour)
        {
            UpdateChartModel(behaviour);
        }

        void SendLoadedEvent(BehaviourPageModel behaviour)
        {
            UpdateChartModel(behaviour);
        }

        void HandleFetchChartException(Exception exception)
        {
            Title = exception.Message;
        }

        void HandleLoadChartException(Exception exception)
        {
            Title = exception.Message;
        }

        /// <summary>
        /// The key is per company and animal: CompanyId 12 and Identifier "A7" give
        /// "BehaviourModel-12-A7", so both commands read and write the same entry for one animal.
        /// </summary>
        string CacheKey => string.Format(
            "BehaviourModel-{0}-{1}",
            Animal.CompanyId,
            Animal.Identifier);

        async Task<BehaviourPageModel> FetchChartExecute()
        {
            try
            {
                var cache = Splat.Locator.Current.GetService<IBlobCache>() ?? BlobCache.LocalMachine;
                var api = await Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
                // The request covers eight days as yyyy-MM-dd strings, from seven days before
                // today up to tomorrow, so today lies inside the range.
                var model = await api.GetAnimalBehaviour(Animal.Id, DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));

                // The old entry is removed before the fresh model is stored with a 100-second
                // expiry; once that expires, LoadChart's cache read fails and it fetches again.
                await cache.InvalidateObject<BehaviourPageModel>(CacheKey);
                await cache.InsertObject(CacheKey, model, TimeSpan.FromSeconds(100));

                return model;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        async Task<BehaviourPageModel> LoadChartExecute()
        {
            try
            {
                var cache = Splat.Locator.Current.GetService<IBlobCache>() ?? BlobCache.LocalMachine;
                return await cache.GetObject<BehaviourPageModel>(CacheKey);
            }
            catch
            {
                // Any cache failure, such as a missing or expired key, falls back to a network
                // fetch, which also refreshes the cache; errors from that fetch reach
                // LoadChart.ThrownExceptions.
                return await this.FetchChartExecute();
            }
        }

        /// <summary>
        /// Reuses one BehaviourChartModel, creating it on first use; a null model or a null
        /// Behaviour list clears the chart to empty data.
        /// </summary>
        void UpdateChartModel(BehaviourPageModel model)
        {
            Behaviour = model;
            ChartModel = ChartModel ?? new BehaviourChartModel();
            ChartModel.Clear();
            ChartModel.SetData(model?.Behaviour ?? new System.Collections.Generic.List<BehaviourModel>());
            // ChartModel is a plain property that keeps the same instance after the first call, so
            // the change is announced by hand for bindings to redraw.
            this.RaisePropertyChanged(nameof(ChartModel));
        }

        #endregion

        BaseChartModel IChartViewModel.ChartModel => ChartModel;
    }
}
