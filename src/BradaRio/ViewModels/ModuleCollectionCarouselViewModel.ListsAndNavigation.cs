/*
 * This part of the carousel view model covers its cow lists, animal loading and navigation to cow
 * details. The twelve list view models and both commands are created on first access and then kept
 * in fields. Animal loading reads the app database that the sync fills. NavigateToContentPage
 * turns a tapped page model into a cow details page pushed on the detail navigation stack.
 * AnimalStore, Log and LogExceptionHelper are private wrappers around the shared sync call, Splat
 * logging and crash reporting.
 */
using Akavache;
using BradaRio.Models;
using BradaRio.Services;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public partial class ModuleCollectionCarouselViewModel
    {
        /// <summary>
        /// Backing field for NavigateToContentPage, filled on first read so each view model has one
        /// command.
        /// </summary>
        private ReactiveCommand<(IReadOnlyList<AnimalModel> Animals, object PageModel), Unit> _navigateToContentPage;
        /// <summary>
        /// Backing field for LoadAnimalListCommand, filled on first read.
        /// </summary>
        private ReactiveCommand<Unit, Unit> _loadAnimalListCommand;
        /// <summary>
        /// AnimalStore has no fields, so every instance reads the same database.
        /// </summary>
        private readonly AnimalStore LocalDatabase = new AnimalStore();

        /// <summary>
        /// [Reactive] makes Fody generate change notification, so WhenAnyValue observers see each
        /// assignment.
        /// </summary>
        [Reactive]
        public GroupModel SelectedGroup { get; set; }

        /// <summary>
        /// Defer reads the App's subject at each subscription. When the current application is not
        /// the App, or the subject is null, the stream completes at once without items.
        /// </summary>
        public IObservable<string> PendingGoal =>
            Observable.Defer(() => (IObservable<string>)(Application.Current as App)?.PendingGoalPageSubject ?? Observable.Empty<string>());

        /// <summary>
        /// ReactiveCommand reports CanExecute false while a reload runs, so taps during a reload do
        /// not start a second one.
        /// </summary>
        public ReactiveCommand<Unit, Unit> LoadAnimalListCommand =>
            _loadAnimalListCommand ??= ReactiveCommand.CreateFromTask(ReloadAllAnimalsFromDatabase);

        // Opens the cow details of the page model's animal on the tab it names, with the tapped list's animals for previous/next.
        public ReactiveCommand<(IReadOnlyList<AnimalModel> Animals, object PageModel), Unit> NavigateToContentPage =>
            _navigateToContentPage ??= ReactiveCommand.CreateFromTask<(IReadOnlyList<AnimalModel> Animals, object PageModel), Unit>(async args =>
            {
                // The page model's type picks the animal id and tab. Any other type, or null,
                // throws, and the command reports that through its ThrownExceptions.
                var (id, tab) = args.PageModel switch
                {
                    BehaviourPageModel b => (b.AnimalId, Views.CurrentCollectionPage.BehaviourChart),
                    ActivityPageModel a => (a.AnimalId, Views.CurrentCollectionPage.ActivityChart),
                    AnimalPageModel d => (d.AnimalId, Views.CurrentCollectionPage.CowDetails),
                    _ => throw new InvalidOperationException($"No page for {args.PageModel?.GetType().Name}")
                };
                // The list is copied so the details page does not share the caller's list. First
                // throws when the tapped id is missing from it, so the tapped animal must be in
                // the list.
                var animals = args.Animals.ToList();
                // The current security comes from the authorization service registered with Splat.
                var security = Locator.Current.GetService<IAuthorizationService>().CurrentSecurity;
                // A row tap opens the cow on the tab the user last looked at; the chart commands open their own tab.
                var page = args.PageModel is AnimalPageModel
                    ? new Views.CowDetailsCollectionPage(security, animals, animals.First(a => a.IdAnimal == id))
                    : new Views.CowDetailsCollectionPage(security, animals, animals.First(a => a.IdAnimal == id), tab);
                // Pushes onto the Detail page's stack when the main page is a MasterDetailPage,
                // otherwise onto the main page's own stack.
                var navigation = (Application.Current.MainPage as MasterDetailPage)?.Detail.Navigation ?? Application.Current.MainPage.Navigation;
                await navigation.PushAsync(page);
                return Unit.Default;
            });

        /// <summary>
        /// Current state from the connectivity plugin.
        /// </summary>
        private static IConnectivity CurrentConnection => CrossConnectivity.Current;

        /// <summary>
        /// Reorders AllAnimalsReactiveList in place, moving each animal of ordered to its target
        /// index in turn. For example, a list [B, A, C] with ordered [A, B, C] moves A from 1 to 0,
        /// after which B is already at 1. Each item of ordered must be in the list, because IndexOf
        /// gives -1 otherwise and the move fails.
        /// </summary>
        private void ApplyOrder(List<AnimalModel> ordered)
        {
            for (var index = 0; index < ordered.Count; index++)
            {
                AllAnimalsReactiveList.Move(AllAnimalsReactiveList.IndexOf(ordered[index]), index);
            }
        }

        /// <summary>
        /// Empties the animal list and adds nothing.
        /// </summary>
        private void LoadDemoAnimals()
        {
            AllAnimalsReactiveList.Clear();
        }

        /// <summary>
        /// Backing field for Lists, built once on first read.
        /// </summary>
        private IReadOnlyList<BaseAnimalListViewModel> _lists;

        // The cow lists the carousel shows as its pages.
        public IReadOnlyList<BaseAnimalListViewModel> Lists => _lists ??= new BaseAnimalListViewModel[]
        {
            new HeatAlertListViewModel(this), new HealthAlertListViewModel(this), new FreshCowListViewModel(this), new DryCowListViewModel(this),
            new CloseUpCowListViewModel(this), new YoungCowListViewModel(this), new OpenYoungCowListViewModel(this), new MilkingCowListViewModel(this),
            new OpenCowListViewModel(this), new NonSyncCowListViewModel(this), new NotLinkedCowListViewModel(this), new AnimalListViewModel(this)
        };

        // The selected company's herd in the app's SQLite database, filled by the sync (PeriodicWebserviceCall).
        private sealed class AnimalStore
        {
            /// <summary>
            /// Runs the shared sync-and-load ordered by MotionIndex. Callers only await its
            /// completion; the loaded animals are not passed on from here.
            /// </summary>
            public Task SynchronizeAsync() =>
                RxPatterns.WebserviceCall.ExecuteAndLoadAnimalsAsync(Locator.Current.GetService<IAuthorizationService>(), "MotionIndex");

            /// <summary>
            /// Reads the whole herd from the database, unfiltered.
            /// </summary>
            public Task<List<AnimalModel>> UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync(bool modifuniquequery = true) => GetAllAnimalsAsync(false);

            /// <summary>
            /// Also reads the whole herd, unfiltered.
            /// </summary>
            public Task<List<AnimalModel>> UpdateAllStoredAnimalListsAndReturnAnimalModelsAsync() => GetAllAnimalsAsync(false);

            /// <summary>
            /// With checkalertslist set, only animals whose Alerts is not null are kept. For
            /// example, 10 animals of which 3 carry alerts give 3.
            /// </summary>
            public async Task<List<AnimalModel>> GetAllAnimalsAsync(bool checkalertslist)
            {
                // ConfigureAwait(false) means the filtering may run on a pool thread instead of
                // the UI thread.
                var animals = PeriodicWebserviceCall.LoadAnimals(await AppState.GetDatabase().ConfigureAwait(false));
                return checkalertslist ? animals.Where(a => a.Alerts != null).ToList() : animals;
            }
        }

        /// <summary>
        /// Routes log calls to Splat's default log host.
        /// </summary>
        private static class Log
        {
            public static void Debug(string message) => LogHost.Default.Debug(message);
            /// <summary>
            /// The message goes through string.Format, so literal braces in it must be doubled.
            /// </summary>
            public static void Information(string message, params object[] args) => LogHost.Default.Info(string.Format(message, args));
            public static void Warning(string message) => LogHost.Default.Warn(message);
            public static void Warning(Exception exception, string message) => LogHost.Default.Warn(exception, message);
            public static void Error(Exception exception, string message) => LogHost.Default.Error(exception, message);
        }

        private static class LogExceptionHelper
        {
            /// <summary>
            /// Reports a handled exception to App Center crash reporting without rethrowing it.
            /// </summary>
            public static void LogException(Exception exception) => Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
        }
    }
}
