using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Infrastructure.Shared;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Utilities.Cache;
using BradaRio.ViewModels.Utils;
using BradaRio.Views;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Refit;
using Splat;
using static BradaRio.Services.PeriodicWebserviceCall;
using TranslationExtension = BradaRio.Translations.TranslationExtension;

namespace BradaRio.ViewModels
{
    public abstract class BaseAnimalListViewModel : ReactiveObject
    {
        private bool _initiallyLoaded;

        private IReactiveDerivedList<AnimalModel> _animalsList;

        #region Fields

        private ReactiveCommand<AnimalModel, Unit> _animalSelectionCommand;

        private ReactiveCommand<AnimalModel, Unit> _navigateToActivityChart;

        private ReactiveCommand<AnimalModel, Unit> _navigateToBehaviourChart;

        private ReactiveCommand<Unit, Unit> _forceReload;

        private bool _currentlyLoading;
        #endregion

        public abstract string Title { get; set; }

        public abstract string Icon { get; set; }

        public abstract AnimalListFieldType FirstField { get; protected set; }

        public abstract AnimalListFieldType SecondField { get; protected set; }

        public abstract AnimalListFieldType ThirdField { get; protected set; }

        public abstract AnimalListFieldType FourthField { get; protected set; }

        public abstract AlertType AlertType { get; protected set; }

        public IReactiveDerivedList<AnimalModel> AnimalsList
        {
            set => _animalsList = value;
        }

        public virtual IReadOnlyList<AnimalModel> ActualAnimalList =>
            Check.IsNotInstantiated(_animalsList) ? (IReadOnlyList<AnimalModel>)new List<AnimalModel>() : _animalsList;

        [Reactive]
        public bool IsRefreshing { private get; set; }

        [Reactive]
        public string SearchTerm { private get; set; }

        // ReSharper disable once MemberCanBePrivate.Global
        public ReactiveCommand<AnimalModel, Unit> AnimalSelectionCommand
        {
            get => _animalSelectionCommand;
            private set => _animalSelectionCommand = value;
        }

        public ReactiveCommand<AnimalModel, Unit> NavigateToBehaviourChart
        {
            get => _navigateToBehaviourChart;
            private set => _navigateToBehaviourChart = value;
        }

        public ReactiveCommand<AnimalModel, Unit> NavigateToActivityChart
        {
            get => _navigateToActivityChart;
            private set => _navigateToActivityChart = value;
        }

        public ReactiveCommand<Unit, Unit> ForceReload
        {
            get => _forceReload;
            private set => _forceReload = value;
        }

        #region Constructors

        public BaseAnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel,
            Func<AnimalModel, bool> expression = null)
        {
            var webserviceCall = RxPatterns.WebserviceCall;
            var authorizationService = Locator.Current.GetService<IAuthorizationService>();

            AnimalSelectionCommand = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute(
                        new AnimalPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title")))
                    .Select(unit => Unit.Default));

            NavigateToBehaviourChart = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute(
                        new BehaviourPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title")))
                    .Select(unit => Unit.Default));

            NavigateToActivityChart = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute(
                        new ActivityPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title")))
                    .Select(unit => Unit.Default));

            var loadAnimals = ReactiveCommand.CreateFromTask(async () =>
                await webserviceCall.ExecuteAndLoadAnimalsAsync(authorizationService.Authorization, "MotionIndex").ConfigureAwait(false)
            );
            
            Evsanix.Interval(TimeSpan.FromMinutes(2.5)).InvokeCommand(loadAnimals);
            
            Evsanix.Timer(TimeSpan.FromMilliseconds(400))
                .Subscribe(
                    onNext: b => loadAnimals.Execute().Subscribe(), 
                    onError: ex => Console.Write(ex.Message));
            
            Evsanix.Interval(TimeSpan.FromSeconds(30))
                .Where(b =>
                    webserviceCall.CallStatus == CallStatus.RemoteSucceededWithChanges ||
                    webserviceCall.CallStatus == CallStatus.LocalSucceededWithChanges ||
                    webserviceCall.CallStatus == CallStatus.RemoteDataIncompleteSucceededWithChanges)
                .InvokeCommand(loadAnimals);
            
            loadAnimals.IsExecuting.Subscribe(b =>
            {
                IsRefreshing = b;
                _currentlyLoading = b;
            });
            
            loadAnimals.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            
            ForceReload = ReactiveCommand.CreateFromTask(async () =>
                await loadAnimals.Execute()
            );

            _animalSelectionCommand.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            NavigateToBehaviourChart.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            NavigateToActivityChart.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
        }

        #endregion
    }
}
