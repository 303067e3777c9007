/*
 * Drives the app's top-level page flow. After the authentication service finishes loading, it
 * shows a sign-in page, a company picker or the home page, and replaces MainPage as the user signs
 * in, switches company or signs out. A successful sign-in reaches Page_OnLogin, which goes to the
 * home page through LoadDataAndNavigateToHomePage when a company is already selected, and to
 * OnSelectCompany otherwise. Choosing a company then runs that same command. Page swaps are posted
 * to the main thread because the events and task continuations that trigger them may fire on other
 * threads.
 */
using BradaRio.Services;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evsanix.BarcodePicker.Unified;
using Evsanix.BarcodePicker.Unified.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

using BradaRio.Models;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using ReactiveUI;
using ReactiveUI.Legacy;

using Base = global::BradaRio.BaseSystem;
using BradaRio.Resources;

using Splat;
using ReactiveUI.Fody.Helpers;

namespace BradaRio
{
    public partial class App : Application, IEnableLogger, IDisposable
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAuthorizationService _authorizationService;
        /// <summary>
        /// Reactive through Fody weaving, so assigning it raises property-changed; in this class it
        /// is read only by the company-selection log line.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive]
        private string username { set; get; }

        [ReactiveUI.Fody.Helpers.Reactive]
        private string password { set; get; }

        /// <summary>
        /// Key in a notification payload whose value picks the goal page; the three values below
        /// are the goals, and the iOS delegate also uses them as notification category identifiers.
        /// </summary>
        public const string NotificationActionKey = "notificationActionKey";
        public const string NotificationActionHeat = "Heat";
        public const string NotificationActionHealth = "Health";
        public const string NotificationActionDevice = "Device";

        /// <summary>
        /// Set each time the home page is loaded for a company; here it is read only by the
        /// home-page log line.
        /// </summary>
        [ReactiveUI.Fody.Helpers.Reactive]
        private CompanyModel selectedCompany { set; get; }

        /// <summary>
        /// Public entry the iOS delegate uses to ask for a page from a notification; it only
        /// publishes the goal and does no navigation itself.
        /// </summary>
        public ReactiveCommand<string, Unit> ForceCurrentPage { set; get; }
        private ReactiveCommand<Unit, Unit> LoadHomePage { set; get; }
        private ReactiveCommand<CompanyModel, Unit> LoadDataAndNavigateToHomePage { set; get; }

        /// <summary>
        /// A new subscriber at once receives the most recent goal, or null if none has been set
        /// yet.
        /// </summary>
        public BehaviorSubject<string> PendingGoalPageSubject { get; private set; }

        public App()
        {
            // Init registers the services resolved on the next two lines, so it must run before
            // them.
            InitializeComponent();
            Base.Instance.Init();
            _authenticationService = Locator.GetService<IAuthenticationService>();
            _authorizationService = Locator.GetService<IAuthorizationService>();
            // Created before the commands because SetGoal, behind ForceCurrentPage, writes to it.
            PendingGoalPageSubject = new BehaviorSubject<string>(null);
            ForceCurrentPage = ReactiveCommand.Create<string>(SetGoal);
            // Builds the home page on the main thread even when the command runs from a background
            // continuation, since MainPage has to be set on the UI thread.
            LoadHomePage = ReactiveCommand.Create(() => Device.BeginInvokeOnMainThread(() =>
            {
                var home = new Views.MasterDetailHomePage(_authorizationService);
                // OnHomePageLoad detaches itself, so synchronization runs only on the first
                // appearance of each home page.
                home.Appearing += OnHomePageLoad;
                // Switch and logout handling is wired only when the binding context is the
                // expected view model; with any other context, the menu events are not hooked
                // here.
                var menu = (home.BindingContext as ViewModels.MasterDetailHomePageViewModel)?.Menu;
                if (menu != null)
                {
                    menu.OnSwitchCompany += OnSwitchCompany;
                    menu.OnLogout += (s, e) => Device.BeginInvokeOnMainThread(OnAccountPage);
                    // Attached after the navigation handlers, so on switch or logout the next page
                    // is queued on the main thread before the home page's Dispose is queued.
                    EventHandler leave = (s, e) => Device.BeginInvokeOnMainThread(home.Dispose);
                    menu.OnSwitchCompany += leave;
                    menu.OnLogout += leave;
                }
                MainPage = home;
            }));
            // Awaits UpdateSecurity(null) before building the home page; if that call throws, no
            // home page is loaded and the error goes to ThrownExceptions.
            LoadDataAndNavigateToHomePage = ReactiveCommand.CreateFromTask<CompanyModel>(async company =>
            {
                selectedCompany = company;
                await _authorizationService.UpdateSecurity(null);
                await LoadHomePage.Execute();
            });
            // With this subscriber, command failures are logged as warnings instead of going to
            // ReactiveUI's default exception handler.
            LoadDataAndNavigateToHomePage.ThrownExceptions.Subscribe(ex => this.Log().Warn(ex, "Unable to load the home page"));
            // Placeholder page shown until the authentication service reports that it has loaded.
            MainPage = new ContentPage { Title = "BradaRio" };
            // ContinueWith runs whether IsLoadedTask succeeds or faults, so the sign-in or login
            // path starts in either case.
            _authenticationService.IsLoadedTask.ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
            {
                username = _authenticationService.CurrentUsername;
                if (!_authenticationService.IsLoggedIn) OnAccountPage();
                else Page_OnLogin(this, EventArgs.Empty);
            }));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetGoal(string goal)
        {
            // The BehaviorSubject keeps this value for later subscribers.
            PendingGoalPageSubject.OnNext(goal);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void App_PropertyChanged(object sender, EventArgs args)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUserSubscriptionsUpdatedForCulture()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void OnHomePageLoad(object sender, EventArgs args)
        {
            ((Page)sender).Appearing -= OnHomePageLoad;
            // The null-conditional keeps this log line working when no company was recorded.
            this.Log().Info($"Home page of {selectedCompany?.Name}");
            await _authenticationService.SynchronizeAsync();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSelectCompany()
        {
            var page = new Views.CompanySelectionPage();
            // Reacts to the command's results, but the home page loads only when the
            // authentication service reports a selected company, and it loads with the service's
            // CurrentCompany, not with the command's value.
            page.ViewModel.CompanySelectionCommand.Subscribe(_ =>
            {
                // Execute does nothing until it is subscribed to, so the empty Subscribe is what
                // actually starts loading.
                if (_authenticationService.IsCompanySelected) LoadDataAndNavigateToHomePage.Execute(_authenticationService.CurrentCompany).Subscribe();
            });
            page.ViewModel.LogoutCommand.Subscribe(_ => Device.BeginInvokeOnMainThread(OnAccountPage));
            this.Log().Info($"Page: company selection ({username})");
            // Wrapping the page in a NavigationPage gives it a navigation bar and lets it push
            // further pages.
            MainPage = new NavigationPage(page);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Page_OnLogin(object sender, EventArgs args)
        {
            username = _authenticationService.CurrentUsername;
            // The company stored by the authentication service decides the route: a saved company
            // skips the picker.
            if (_authenticationService.IsCompanySelected) LoadDataAndNavigateToHomePage.Execute(_authenticationService.CurrentCompany).Subscribe();
            else OnSelectCompany();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAccountPage()
        {
            // Each call builds a fresh login page and view model, and replaces the whole page
            // stack.
            var page = new Views.LoginPage(new ViewModels.LoginViewModel(_authenticationService));
            // Login continues on the main thread because OnLogin may be raised from another
            // thread.
            page.OnLogin += (s, e) => Device.BeginInvokeOnMainThread(() => Page_OnLogin(s, e));
            this.Log().Info("Page: sign in");
            MainPage = new NavigationPage(page);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSwitchCompany(object sender, EventArgs args)
        {
            // Posted to the main thread, like the other page swaps, because it replaces MainPage.
            Device.BeginInvokeOnMainThread(OnSelectCompany);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAccountPage_ResetPassword()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCompanyDetailsPage_NoBackNavigation()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCompanyDetailsPage_NoBackNavigation_Ok()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAppHelpPage()
        {
        }

        /// <summary>
        /// Minimum interval passed to iOS for background fetch, which the platform reads as
        /// seconds.
        /// </summary>
        public const long MINIMUM_BACKGROUND_FETCH_INTERVAL_IOS = 900;
        public const long MINIMUM_BACKGROUND_FETCH_INTERVAL = 1800;

        /// <summary>
        /// Looked up on every access; it is null when no ILogManager is registered.
        /// </summary>
        public static IFullLogger Log => Splat.Locator.Current.GetService<ILogManager>()?.GetLogger<App>();

        /// <summary>
        /// Inside App this property hides Splat's Locator class, which is why the line above writes
        /// Splat.Locator in full.
        /// </summary>
        public static IReadonlyDependencyResolver Locator => Splat.Locator.Current;

        /// <summary>
        /// Forwards events to App Center Analytics; inside App the name AppCenter refers to this
        /// nested class.
        /// </summary>
        public static class AppCenter
        {
            public static void TrackEvent(string name, System.Collections.Generic.Dictionary<string, string> properties) => Analytics.TrackEvent(name, properties);
        }

        // The picker's scan page, closed by the first scan.
        public sealed class BarcodePickerPage
        {
            /// <summary>
            /// Completes on the picker's first stop, whether a scan or something else caused it.
            /// </summary>
            public Task UserInterfaceDisappeared { get; private init; }

            /// <summary>
            /// The picker must be a BarcodePickerService or the cast throws. Both handlers are
            /// attached before scanning starts, so the first scan cannot be missed.
            /// StartScanningAsync and Stop are not awaited, so their failures are not observed
            /// here.
            /// </summary>
            public static BarcodePickerPage OpenBarcodePickerPageAndCloseOnScan(IBarcodePicker picker)
            {
                var service = (BarcodePickerService)picker;
                var disappeared = new TaskCompletionSource<bool>();
                // Each scan asks the service to stop; scans that arrive before the stop takes
                // effect each ask again.
                void OnScan(ScanSession session) => _ = service.Stop(true);
                // Detaching both handlers drops the picker's references to this code, and
                // TrySetResult tolerates a repeated stop.
                void OnStop(DidStopReason reason)
                {
                    picker.DidScan -= OnScan;
                    service.DidStop -= OnStop;
                    disappeared.TrySetResult(true);
                }
                picker.DidScan += OnScan;
                service.DidStop += OnStop;
                _ = picker.StartScanningAsync();
                return new BarcodePickerPage { UserInterfaceDisappeared = disappeared.Task };
            }
        }
    }
}
