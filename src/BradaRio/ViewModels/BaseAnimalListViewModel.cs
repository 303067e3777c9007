/*
 * Keeps a filtered, ordered list of animals for one list page and refreshes it from the web
 * service on timers. The constructor sets up a load command whose results replace _loadedAnimals
 * on the main thread. Every load, search edit, group choice or order change then goes through
 * UpdateList, which rebuilds AnimalsList from _loadedAnimals using Selects, the selected group,
 * HasAlert and the search term, and sorts it with _orderer. Subclasses supply the title, icon,
 * shown fields and AlertType, and may override Selects and OnUpdatingList. The navigation commands
 * hand the current AnimalsList and a page model to the parent view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Splat;
using static BradaRio.Services.PeriodicWebserviceCall;
using TranslationExtension = BradaRio.Translations.TranslationExtension;

namespace BradaRio.ViewModels
{
    public abstract class BaseAnimalListViewModel : ReactiveObject, IDisposable
    {
        private bool _initiallyLoaded;

        /// <summary>
        /// The filtered and ordered view that is bound for display; UpdateList replaces it and
        /// disposes the one it replaces.
        /// </summary>
        private IReactiveDerivedList<AnimalModel> _animalsList;

        /// <summary>
        /// The unfiltered result of the last load. Each load replaces it whole rather than editing
        /// it in place, so UpdateList rebuilds the derived list instead of expecting it to follow
        /// changes.
        /// </summary>
        private IList<AnimalModel> _loadedAnimals = new List<AnimalModel>();

        /// <summary>
        /// Optional list rule passed to the constructor; when it is null, Selects lets every animal
        /// through.
        /// </summary>
        private readonly Func<AnimalModel, bool> _expression;

        /// <summary>
        /// Comparison used to sort AnimalsList; it is set from the parent's OrderProperty or by
        /// SortByAnimalCommand.
        /// </summary>
        private Func<AnimalModel, AnimalModel, int> _orderer;

        #region Fields

        private ReactiveCommand<AnimalModel, Unit> _animalSelectionCommand;

        private ReactiveCommand<AnimalModel, Unit> _navigateToActivityChart;

        private ReactiveCommand<AnimalModel, Unit> _navigateToBehaviourChart;

        private ReactiveCommand<Unit, Unit> _forceReload;

        /// <summary>
        /// Mirrors loadAnimals.IsExecuting, in the same way as IsRefreshing.
        /// </summary>
        private bool _currentlyLoading;

        /// <summary>
        /// Holds the load timers and the parent order subscription, so Dispose can end them
        /// together.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _timers = new System.Reactive.Disposables.CompositeDisposable();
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
            get => _animalsList;
            set => this.RaiseAndSetIfChanged(ref _animalsList, value);
        }

        [Reactive]
        public GroupModel SelectedGroup { get; set; }

        [Reactive]
        public int Count { get; set; }

        /// <summary>
        /// Animals and AllAnimalsReactiveList both return the unfiltered loaded animals;
        /// AllAnimalsReactiveOrderedList is another name for AnimalsList.
        /// </summary>
        public IList<AnimalModel> Animals => _loadedAnimals;

        public IList<AnimalModel> FilteredAnimals { get; set; }

        public (int? AlertType1, int? AlertType2)? UserDevice { get; set; }

        public ReactiveCommand<Unit, Unit> SortByAnimalCommand { get; }

        [Reactive]
        public OrderColumn OrderProperty { get; set; }

        public IList<AnimalModel> AllAnimalsReactiveList => _loadedAnimals;

        public IReactiveDerivedList<AnimalModel> AllAnimalsReactiveOrderedList { get => AnimalsList; set => AnimalsList = value; }

        public ReactiveList<AnimalModel> AvailableAnimals { get; } = new ReactiveList<AnimalModel>();

        public ReactiveList<AnimalModel> SelectedAnimals { get; } = new ReactiveList<AnimalModel>();

        /// <summary>
        /// Before the first UpdateList this returns an empty list instead of null.
        /// </summary>
        public virtual IReadOnlyList<AnimalModel> ActualAnimalList =>
            _animalsList == null ? (IReadOnlyList<AnimalModel>)new List<AnimalModel>() : _animalsList;

        [Reactive]
        public bool IsRefreshing { get; set; }

        [Reactive]
        public string SearchTerm { get; set; }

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
            _expression = expression;
            var webserviceCall = RxPatterns.WebserviceCall;
            var authorizationService = Locator.Current.GetService<IAuthorizationService>();

            // Each navigation command passes the current AnimalsList together with a page model
            // for the chosen animal to the parent, and maps the parent's result to Unit.
            AnimalSelectionCommand = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute((AnimalsList,
                        new AnimalPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title"))))
                    .Select(unit => Unit.Default));

            NavigateToBehaviourChart = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute((AnimalsList,
                        new BehaviourPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title"))))
                    .Select(unit => Unit.Default));

            NavigateToActivityChart = ReactiveCommand.CreateFromObservable(
                (AnimalModel animal) => parentViewModel.NavigateToContentPage.Execute((AnimalsList,
                        new ActivityPageModel(animal.AnimalID, TranslationExtension.Translate("animal_details_title"))))
                    .Select(unit => Unit.Default));

            // Loads the animals for the MotionIndex call through the shared web service call; its
            // result becomes the new animal list.
            var loadAnimals = ReactiveCommand.CreateFromTask(async () =>
                await webserviceCall.ExecuteAndLoadAnimalsAsync(authorizationService, "MotionIndex").ConfigureAwait(false)
            );
            
            // Reloads every 2.5 minutes; InvokeCommand skips a tick while a load is still running.
            _timers.Add(Observable.Interval(TimeSpan.FromMinutes(2.5)).Select(_ => Unit.Default).InvokeCommand(loadAnimals));
            
            // First load, 400 ms after construction. Execute is subscribed because the command
            // runs only when its observable is subscribed. The empty error handler keeps a failure
            // from being rethrown here, while ThrownExceptions still logs it.
            _timers.Add(Observable.Timer(TimeSpan.FromMilliseconds(400))
                .Subscribe(
                    onNext: b => loadAnimals.Execute().Subscribe(_ => { }, _ => { }), 
                    onError: ex => Console.Write(ex.Message)));
            
            // Every 30 seconds, reloads only when the last call status reports changes, e.g.
            // RemoteSucceededWithChanges; any other status skips the tick.
            _timers.Add(Observable.Interval(TimeSpan.FromSeconds(30))
                .Where(b =>
                    webserviceCall.CallStatus == CallStatus.RemoteSucceededWithChanges ||
                    webserviceCall.CallStatus == CallStatus.LocalSucceededWithChanges ||
                    webserviceCall.CallStatus == CallStatus.RemoteDataIncompleteSucceededWithChanges)
                .Select(_ => Unit.Default).InvokeCommand(loadAnimals));
            
            loadAnimals.IsExecuting.Subscribe(b =>
            {
                IsRefreshing = b;
                _currentlyLoading = b;
            });
            
            loadAnimals.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            // Results are moved to the main thread before they replace _loadedAnimals, because
            // UpdateList sets bound properties.
            loadAnimals.ObserveOn(RxApp.MainThreadScheduler).Subscribe(animals =>
            {
                _loadedAnimals = animals;
                UpdateList();
            });
            SortByAnimalCommand = ReactiveCommand.Create(() =>
            {
                // Sorts by AnimalNr ascending; Nullable.Compare puts animals with no number first.
                _orderer = (x, y) => Nullable.Compare(x.AnimalNr, y.AnimalNr);
                UpdateList();
            });
            // Skip(1) drops the value that WhenAnyValue emits on subscription, so only real edits
            // of the search rebuild the list.
            this.WhenAnyValue(x => x.SearchTerm).Skip(1).Subscribe(_ => UpdateList());
            // WhenAnyValue emits the parent's current order at once, so _orderer is set before the
            // explicit UpdateList below. Intensity sorts highest first by comparing y to x, e.g.
            // 8, 5, 2; any other column sorts by AnimalNr ascending.
            _timers.Add(parentViewModel.WhenAnyValue(x => x.OrderProperty).Subscribe(order =>
            {
                OrderProperty = order;
                _orderer = order == OrderColumn.Intensity
                    ? (x, y) => y.Intensity.CompareTo(x.Intensity)
                    : (x, y) => Nullable.Compare(x.AnimalNr, y.AnimalNr);
                UpdateList();
            }));
            UpdateList();
            
            // Runs a load and completes when it finishes; awaiting the observable subscribes to
            // it.
            ForceReload = ReactiveCommand.CreateFromTask(async () =>
            {
                await loadAnimals.Execute();
            });

            _animalSelectionCommand.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            ForceReload.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            NavigateToBehaviourChart.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
            NavigateToActivityChart.ThrownExceptions.Subscribe(ex => this.Log().Error(ex));
        }

        #endregion

        /// <summary>
        /// Stops the three load timers and the parent order subscription.
        /// </summary>
        public void Dispose() => _timers.Dispose();

        /// <summary>
        /// Each value from groupNames is stored in groupName and then runs the command, which reads
        /// it. The command refills AvailableAnimals and sets SelectedGroup from the groups whose
        /// names match.
        /// </summary>
        public ReactiveCommand<Unit, Unit> InitialiseAndExecuteAnimalGroupFilterCommand(IObservable<string> groupNames)
        {
            // Captured by the command, and set from groupNames just before each run.
            string groupName = null;
            var command = ReactiveCommand.CreateFromTask(async () =>
            {
                List<GroupModel> groups;
                try
                {
                    groups = await (await ModuleLocator.ModuleLocator.Service).GetGroups();
                }
                catch (Exception ex)
                {
                    this.Log().Warn(ex, "Groups not loaded; the stored groups are used");
                    groups = LoadRecords<GroupModel>(await AppState.GetDatabase(), "group");
                }
                // An empty name matches every group; otherwise a name matches if it contains
                // groupName, ignoring case. For example, "heif" matches "Heifers" and "Young
                // heifers".
                var matching = groups.Where(g => string.IsNullOrEmpty(groupName) || (g.Name ?? "").IndexOf(groupName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                // Groups with null Animals add nothing. An animal in two matching groups appears
                // twice in ids, which does not affect Contains.
                var ids = matching.SelectMany(g => g.Animals ?? new List<AnimalModel>()).Select(a => a.IdAnimal).ToList();
                // Animals already in SelectedAnimals are left out, so the two lists never overlap.
                var available = _loadedAnimals.Where(a => ids.Contains(a.IdAnimal) && !SelectedAnimals.Contains(a)).ToList();
                AvailableAnimals.Clear();
                AvailableAnimals.AddRange(available);
                // For an empty name the group filter is cleared; otherwise the animals of all
                // matching groups are merged into one group, which UpdateList filters by.
                SelectedGroup = string.IsNullOrEmpty(groupName) ? null : new GroupModel { Name = groupName, Animals = matching.SelectMany(g => g.Animals ?? new List<AnimalModel>()).ToList() };
            });
            // A new SelectedGroup rebuilds the list; Skip(1) ignores the value present at
            // subscription.
            this.WhenAnyValue(x => x.SelectedGroup).Skip(1).Subscribe(_ => UpdateList());
            groupNames.Do(name => groupName = name).Select(_ => Unit.Default).InvokeCommand(command);
            return command;
        }

        /// <summary>
        /// The command returns the pressed button unchanged, so subscribers see which button was
        /// chosen.
        /// </summary>
        public ReactiveCommand<AlertButton, AlertButton> InitialiseAndExecuteNavigateToChartCommand() =>
            ReactiveCommand.Create<AlertButton, AlertButton>(button => button);

        /// <summary>
        /// Builds a new derived list from _loadedAnimals. An animal stays only if Selects accepts
        /// it, it is in the selected group (any animal when no group is selected), HasAlert passes,
        /// and its AnimalNr as text contains the search term. For example, "12" keeps 312 and 1205
        /// but not 21; with any search term set, animals without a number drop out.
        /// </summary>
        protected void UpdateList()
        {
            OnUpdatingList();
            // The group ids and the search term are read once, so the filter uses the values
            // current at this call.
            var groupIds = SelectedGroup?.Animals?.Select(a => a.IdAnimal).ToList();
            var search = SearchTerm;
            var previous = _animalsList;
            AnimalsList = _loadedAnimals.CreateDerivedCollection(a => a,
                a => Selects(a) && (groupIds == null || groupIds.Contains(a.IdAnimal)) && HasAlert(a)
                     && (string.IsNullOrEmpty(search) || (a.AnimalNr?.ToString().Contains(search) ?? false)), _orderer);
            // The old derived list is disposed only after the new one is assigned, so AnimalsList
            // never holds a disposed list.
            previous?.Dispose();
            // Count follows the filtered list, not the loaded one.
            Count = _animalsList.Count;
        }

        /// <summary>
        /// Hook that runs at the start of every UpdateList, before any filtering.
        /// </summary>
        protected virtual void OnUpdatingList()
        {
        }

        // The rule of this list: which animals it shows.
        protected virtual bool Selects(AnimalModel animal) => _expression?.Invoke(animal) ?? true;

        /// <summary>
        /// Decides by the list's AlertType. Heat needs an alert with a non-default HeatLevel,
        /// Health needs a non-default HealthLevel, and Any needs either one; any other type keeps
        /// every animal. An animal with null Alerts counts as having none, so it drops out of the
        /// Heat, Health and Any lists.
        /// </summary>
        private bool HasAlert(AnimalModel animal)
        {
            var alerts = animal.Alerts ?? new List<AlertModel>();
            switch (AlertType)
            {
                case AlertType.Heat: return alerts.Any(a => a.HeatLevel != default);
                case AlertType.Health: return alerts.Any(a => a.HealthLevel != default);
                case AlertType.Any: return alerts.Any(a => a.HeatLevel != default || a.HealthLevel != default);
                default: return true;
            }
        }
    }
}
