/*
 * Shows the view model's animal lists as swipeable pages and keeps the selected page across
 * sessions. Assigning ViewModel rebuilds the pages and runs its initialize command. After the next
 * Appearing, it routes each pending goal from the view model to the search list, an alert list or
 * the device list. The selected index is saved to the user's application settings on each page
 * change and restored when the page appears, and the title is the current list's title after the
 * app's abbreviated name. Dispose releases the pages, the goal subscription and the view model.
 */
using System;
using Akavache;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using Microsoft.AppCenter.Analytics;
using ReactiveUI;
using Splat;
using BradaRio.Extensions;
using Xamarin.Forms;
using System.Threading.Tasks;
using BradaRio.Enums;
using System.Linq;
using System.Runtime.CompilerServices;
using BradaRio.Utilities;
using System.Reactive;
using System.Reactive.Linq;

namespace BradaRio.Views
{
    /// <summary>
    /// Collection of main modules of the app
    /// </summary>
    public partial class ModuleCollectionCarouselPage : Xamarin.Forms.CarouselPage, IDisposable, IEnableLogger
    {
        /// <summary>
        /// Contains the security view model from the simple injector
        /// </summary>
        private SecurityPageModel Security { get; }

        PageAnalyticsHelper _analyticsHelper;

        private ModuleCollectionCarouselViewModel _viewmodel;
        public ModuleCollectionCarouselViewModel ViewModel
        {
            get => _viewmodel;
            // Raising PropertyChanged drives the WhenAnyValue subscription in the constructor.
            // Each view model also gets its own analytics helper, whose enter time is later passed
            // to LogAppearing.
            set
            {
                _viewmodel = value;
                OnPropertyChanged();
                _analyticsHelper = new PageAnalyticsHelper(typeof(ModuleCollectionCarouselPage),
                                                           _viewmodel.GetType());
                _constructorTime = _analyticsHelper.LogEnterRelativeTime;
            }
        }

        IDisposable _pendingGoalSubscription;

        private long _constructorTime;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="security"> given via simple Injector </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModuleCollectionCarouselPage(SecurityPageModel security) 
        {
            this.Security = security;

            this.InitializeComponent();


            this
                .WhenAnyValue(x => x.ViewModel)
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    // Only the newest view model's goals are handled; the previous subscription is
                    // dropped first.
                    _pendingGoalSubscription?.Dispose();

                    // Waits for the first Appearing, then takes every non-null goal from this view
                    // model. Each goal first pushes null into the app's pending goal subject and
                    // is then handled.
                    _pendingGoalSubscription =
                        Observable.FromEventPattern(this, nameof(Appearing)).Take(1).SelectMany(_ => x.PendingGoal).Where(goal => goal != null)
                            .Do(_ => (Application.Current as global::BradaRio.App)?.PendingGoalPageSubject.OnNext(null)).Subscribe(HandlePendingGoal);

                    BindingContext = x;

                    // The handler is detached while the pages are replaced, so adding them does
                    // not overwrite the saved position.
                    this.CurrentPageChanged -= HandleCurrentPageChanged;
                    Children.Clear();
                    foreach (var list in x.Lists)
                        Children.Add(new AnimalSearchListPage(list));
                    this.CurrentPageChanged += HandleCurrentPageChanged;
                    // Errors from initialization are logged, not thrown.
                    x.InitializeCommand.Execute().Subscribe(_ => { }, ex => this.Log().Error(ex));
                });
        }

        /// <summary>
        /// Given via the animal row tap in the clusterdetails for rapid navigation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void NavigateToAnimalSearchPage()
        {
            // The current list is sorted before the lists reload; a failed load is replaced by a
            // single Unit, so the jump to the search page still happens.
            await SortLists();

            await ViewModel.LoadAnimalListCommand.Execute().OnErrorResumeNext(Observable.Return(Unit.Default));

            // Detached so this jump is not saved as the user's position.
            this.CurrentPageChanged -= HandleCurrentPageChanged;

            // Prefers the page whose view model is an AnimalListViewModel, else the first list
            // page.
            CurrentPage = this.Children.OfType<AnimalSearchListPage>().FirstOrDefault(p => p.ViewModel is AnimalListViewModel) ?? this.Children.OfType<AnimalSearchListPage>().FirstOrDefault();

            this.CurrentPageChanged += HandleCurrentPageChanged;
        }

        /// <summary>
        /// Given by the module view model itself
        /// </summary>
        /// <param name="goal"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePendingGoal(string goal)
        {
            // Goals matching no case are ignored.
            switch (goal)
            {
                case Goals.SwitchToSearch:
                    NavigateToAnimalSearchPage();
                    break;
                case global::BradaRio.App.NotificationActionHeat:
                    ShowList<HeatAlertListViewModel>();
                    break;
                case global::BradaRio.App.NotificationActionHealth:
                    ShowList<HealthAlertListViewModel>();
                    break;
                case global::BradaRio.App.NotificationActionDevice:
                    Navigation.PushAsync(new DeviceListPage(new DeviceListViewModel(), Locator.Current.GetService<IAuthorizationService>()));
                    break;
            }
        }

        // A tapped notification opens its list (on top of whatever the user had open).
        private async void ShowList<T>()
        {
            // Pushed pages are popped without animation first. The page-change handler stays
            // attached, so the list chosen here is saved; if no page has a T view model, the
            // current page stays.
            await Navigation.PopToRootAsync(false);
            CurrentPage = Children.OfType<AnimalSearchListPage>().FirstOrDefault(p => p.ViewModel is T) ?? CurrentPage;
        }

        /// <summary>
        /// Overriden appearing event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAppearing()
        {
            // Adds the app prefix once: a title already starting with the prefix is left as is,
            // and a null title becomes the bare prefix with its separator.
            if (Security != null && (!this.Title?.StartsWith(Security.AppNameAbbreviated + " - ") ?? true))
                this.Title = Security.AppNameAbbreviated + " - " + this.Title;

            // The helper exists only once a ViewModel has been set.
            _analyticsHelper?.LogAppearing(_constructorTime);

            // Runs without being awaited, so base.OnAppearing runs before the saved position is
            // restored.
            ChangeCurrentPage();
            
            base.OnAppearing();
        }

        /// <summary>
        /// Overriden disappearing event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDisappearing()
        {
            _analyticsHelper?.LogExit();

            base.OnDisappearing();
        }

        /// <summary>
        /// The page's own title is the list shown, after the app's initials
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnCurrentPageChanged()
        {
            // Rebuilt from the child's title on each change, so the prefix is added once per
            // change; with no current page the title is the bare prefix.
            this.Title = CurrentPage?.Title;
            if (Security != null)
                this.Title = Security.AppNameAbbreviated + " - " + this.Title;

            base.OnCurrentPageChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task SortLists()
        {
            // Only a ModularPageWithAnimalList page is sorted; any other page falls to the default
            // case and returns at once.
            switch (CurrentPage is ModularPageWithAnimalList ? ModuleListPageState.Search : (ModuleListPageState) (-1))
            {
                case ModuleListPageState.Search:

                    await ((ModularPageWithAnimalList) CurrentPage).AnimalListTabView.SortLists();

                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Set current page to the saved index
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ChangeCurrentPage()
        {
            // ConfigureAwait(true) resumes on the UI context, which the page changes below need.
            var settingsObject =
                await AkavacheService.GetFromUserAccount<ApplicationSettings>()
                                     .ConfigureAwait(true);


            // Pages sharing a binding context type are reduced to the first of each, e.g. contexts
            // A, B, A become A, B.
            if(Children.Count != Children.DistinctBy(x => x.BindingContext.GetType()).Count())
            {
                var newCollection = Children.DistinctBy(x => x.BindingContext.GetType()).ToList();

                Children.Clear();

                newCollection.ForEach(x => Children.Add(x));
            }

            // A saved index at or past the page count is ignored, and the current page stays.
            if (settingsObject.AnimalModuleCarouselPosition < Children.Count)
                CurrentPage = Children[settingsObject.AnimalModuleCarouselPosition];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleCurrentPageChanged(object sender, EventArgs e)
        {
            // Reads the whole settings object, changes the carousel index and writes it back under
            // the shared key, keeping the other saved settings.
            var settingsObject = BlobCache.UserAccount.GetLatestObject<ApplicationSettings>();
            settingsObject.AnimalModuleCarouselPosition = Children.IndexOf(CurrentPage);
            BlobCache.UserAccount.InsertObject(BradaRioGlobals.PersistentApplicationSettingsKey, settingsObject).Subscribe();
        }

        //The intialization of the animal list page and gotoevent will cause
        //The view not be bound to this so dispose manually
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() 
        {
            // Children are copied to a list before disposing; then the binding context is cleared
            // and the goal subscription and view model are disposed.
            this.Children.OfType<IDisposable>().ToList()
                         .ForEach(x => x.Dispose());

            this.BindingContext = null;
            _pendingGoalSubscription?.Dispose();
            ViewModel?.Dispose();
        }

    }
}
