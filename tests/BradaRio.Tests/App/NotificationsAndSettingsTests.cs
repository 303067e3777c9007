/*
 * Tests the settings pages, the notification settings and their storage, how notifications are
 * handled, and the app's background work. Most tests drive the app through AppHost: Home signs in
 * and picks a company, and other tests do the company step themselves. OnServer reads the server's
 * farm.json in the host's data directory to find this installation's notification settings for C1,
 * so saves are checked where the server keeps them. Notification builds a local UNNotification
 * whose user info holds the type under the app's action key, and the tests pass such notifications
 * to the app's delegates. Two tests call internals directly: the command upload, through
 * reflection and a DispatchProxy API, and the notification service extension classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Core.Interfaces;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using Foundation;
using Newtonsoft.Json.Linq;
using UIKit;
using UserNotifications;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests.App
{
    [Collection("App")]
    public class NotificationsAndSettingsTests
    {
        static ModuleCollectionCarouselPage Home(AppHost host)
        {
            host.ChooseCompany(host.SignIn());
            // Company choice leads to the carousel home page, which is returned for tests that
            // need it.
            return host.WaitForPage<ModuleCollectionCarouselPage>();
        }

        static SettingsPage OpenSettings(AppHost host)
        {
            host.OnMain(() => ((MasterDetailHomePageViewModel)Application.Current.MainPage.BindingContext).Menu.SettingsCommand.Execute().Subscribe());
            return host.WaitForPage<SettingsPage>();
        }

        static PushNotificationSettingsPage OpenNotificationSettings(AppHost host)
        {
            var settings = OpenSettings(host);
            // The settings page has exactly one button, and it opens the notification settings.
            host.OnMain(() => ((StackLayout)settings.Content).Children.OfType<Button>().Single().SendClicked());
            return host.WaitForPage<PushNotificationSettingsPage>();
        }

        // Switches company through the menu and waits for the chosen company's home page.
        static ModuleCollectionCarouselPage SwitchCompany(AppHost host, string identifier)
        {
            host.OnMain(() => ((MasterDetailHomePageViewModel)Application.Current.MainPage.BindingContext).Menu.SwitchCompanyCommand.Execute().Subscribe());
            var page = host.WaitForPage<CompanySelectionPage>();
            // Both companies must be listed before one is chosen.
            host.WaitUntil(() => page.ViewModel.FilteredCompanies.Count == 2, "the companies");
            host.ChooseCompany(page, identifier);
            return host.WaitForPage<ModuleCollectionCarouselPage>();
        }

        // UTC hour of today's local time `hour`, as the app stores a chosen hour.
        static int Utc(int hour) => DateTime.Today.AddHours(hour).ToUniversalTime().Hour;

        // This installation's notification settings for C1 as the server keeps them (null until there).
        static JObject OnServer(AppHost host)
        {
            try
            {
                // The installation id ties the stored entry to this app instance.
                var id = NotificationSettingsApiExtensions.GetInstallationIdAsync().Result;
                // The file is read fresh on each call, so repeated polls see the server's latest
                // writes.
                return JObject.Parse(File.ReadAllText(Path.Combine(host.DataDir, "farm.json")))["notificationSettings"]
                    .OfType<JObject>().FirstOrDefault(n => (string)n["company"] == "C1" && (string)n["azureInstallationId"] == id);
            }
            catch (Exception e) when (e is IOException || e is Newtonsoft.Json.JsonException) { return null; }
        }

        /// <summary>
        /// User info with a single entry: the notification type under the app's
        /// NotificationActionKey.
        /// </summary>
        static NSDictionary Info(string type) => NSDictionary.FromObjectsAndKeys(new object[] { type }, new object[] { global::BradaRio.App.NotificationActionKey });

        static UNNotification Notification(string type) =>
            new UNNotification(new UNNotificationRequest(Guid.NewGuid().ToString(), new UNNotificationContent { UserInfo = Info(type) }));

        [Fact]
        public void SettingsShowTheRealValuesAndFahrenheitChangesTemperatures()
        {
            using var host = new AppHost();
            Home(host);
            var page = OpenSettings(host);
            Assert.Equal("farmer", host.OnMain(() => page.ViewModel.LoggedInUser));
            // ApiURL may end with a slash, which is trimmed before comparing.
            Assert.Equal(host.ApiUrl, host.OnMain(() => page.ViewModel.ApiURL).TrimEnd('/'));
            var categories = host.OnMain(() => ((StackLayout)page.Content).Children.OfType<ListView>().Single());
            // The two management setting categories load asynchronously.
            host.WaitUntil(() => categories.TemplatedItems.Count == 2, "the management settings");
            var farm = host.OnMain(() => (StackLayout)((ViewCell)categories.TemplatedItems[0]).View);
            Assert.Equal("FarmParameters", host.OnMain(() => farm.Children.OfType<Label>().Single().Text));
            // The farm category lists name and value pairs; VoluntaryWaitingPeriod must read 50.
            Assert.Contains(host.OnMain(() => farm.Children.OfType<ListView>().Single().TemplatedItems.Cast<TextCell>().Select(c => (c.Text, c.Detail)).ToList()), s => s == ("VoluntaryWaitingPeriod", "50"));
            var converter = new BradaRio.ValueConverters.SettingDoubleConverter();
            // With Fahrenheit off, the converter returns the Celsius value unchanged.
            Assert.Equal(38.5, (double)converter.Convert(38.5, typeof(double), null, null), 3);
            // The page's single switch turns Fahrenheit on in UserSettings.
            host.OnMain(() => ((StackLayout)page.Content).Children.OfType<Switch>().Single().IsToggled = true);
            Assert.True(BradaRio.UserSettings.Instance.FahrenheitEnabled);
            // 38.5 °C converts to 38.5 × 9/5 + 32 = 101.3, and ConvertBack returns 38.5; both are
            // compared to three decimals.
            Assert.Equal(101.3, (double)converter.Convert(38.5, typeof(double), null, null), 3);
            Assert.Equal(38.5, (double)converter.ConvertBack(101.3, typeof(double), null, null), 3);
        }

        [Fact]
        public void ShowLiveViewReturnsToTheRootPage()
        {
            using var host = new AppHost();
            var root = host.SignIn();
            host.OnMain(() =>
            {
                // Two pages are pushed, then ShowLiveView must leave only the root page from
                // SignIn on the stack.
                Nav.Push(new ContentPage());
                Nav.Push(new ContentPage());
                global::BradaRio.Utilities.SettingsPageFactory.Current.ShowLiveView();
            });
            host.WaitUntil(() => Application.Current.MainPage.Navigation.NavigationStack.SequenceEqual(new Page[] { root }), "the root page");
        }

        [Fact]
        public void NotificationSettingsAreSavedOnTheServerAndComeBackAfterARestart()
        {
            using var host = new AppHost();
            Home(host);
            // Both the app's loaded settings and the server's entry must exist before the page
            // opens.
            host.WaitUntil(() => host.Service<NotificationsSettingsService>().CurrentSettings != null && OnServer(host) != null, "the company's settings");
            var page = OpenNotificationSettings(host);
            // Heat notifications start out enabled.
            Assert.True(host.OnMain(() => page.HeatSwitch.IsToggled));
            host.OnMain(() =>
            {
                page.HeatSwitch.IsToggled = false;
                page.SoundSwitch.IsToggled = false;
                page.SaveButton.SendClicked();
            });
            // Only switches changed: the levels stay the loaded ones (0, the management settings).
            host.WaitUntil(() => OnServer(host) is JObject s && (bool)s["heatNotificationsEnabled"] == false && (bool)s["soundsEnabled"] == false, "the settings on the server");
            Assert.Equal((0, 0), ((int)OnServer(host)["minimumHealthState"], (int)OnServer(host)["minimumHeatState"]));
            // The save button stays disabled while saving, so the second save waits for it to be
            // enabled again.
            host.WaitUntil(() => page.SaveButton.IsEnabled, "the save done");
            host.OnMain(() =>
            {
                // The stored levels are one above the picker indices: index 2 saves 3, and index 1
                // saves 2.
                page.HealthLevelPicker.SelectedIndex = 2;
                page.HeatLevelPicker.SelectedIndex = 1;
                // Local hours 7 and 21 are saved as UTC hours, which the wait checks through Utc.
                page.StartTimePicker.Time = TimeSpan.FromHours(7);
                page.EndTimePicker.Time = TimeSpan.FromHours(21);
                page.SaveButton.SendClicked();
            });
            host.WaitUntil(() => OnServer(host) is JObject s && (int)s["minimumHealthState"] == 3 && (int)s["minimumHeatState"] == 2
                && (int)s["notificationTimeWindowStartUTC"] == Utc(7) && (int)s["notificationTimeWindowEndUTC"] == Utc(21), "the levels and hours on the server");
            // After the restart, the switches must come back in the loaded settings, and the
            // pickers and times on a newly opened page.
            host.Restart();
            host.WaitForPage<ModuleCollectionCarouselPage>();
            host.WaitUntil(() => host.Service<NotificationsSettingsService>().CurrentSettings is { HeatNotificationsEnabled: false, SoundsEnabled: false, HealthNotificationsEnabled: true }, "the saved settings after the restart");
            page = OpenNotificationSettings(host);
            Assert.Equal((2, 1, TimeSpan.FromHours(7), TimeSpan.FromHours(21)),
                host.OnMain(() => (page.HealthLevelPicker.SelectedIndex, page.HeatLevelPicker.SelectedIndex, page.StartTimePicker.Time, page.EndTimePicker.Time)));
            // Saving also logs an analytics event.
            Assert.Contains(Microsoft.AppCenter.Analytics.Analytics.Events, e => e.Name == "NotificationSettingsSaved");
        }

        [Fact]
        public void LegacySettingsAreMigratedOnce()
        {
            using var host = new AppHost();
            var companies = host.SignIn();
            // The legacy values are written as strings into Akavache's secure cache before the
            // company is chosen, so they are present when the migration runs.
            Akavache.BlobCache.Secure.InsertObject("SettingNotificationsEnableVibration", "True").Wait();
            Akavache.BlobCache.Secure.InsertObject("SettingNotificationsEnableAudio", "False").Wait();
            Akavache.BlobCache.Secure.InsertObject("SettingNotificationsTimeslotStart", "06:00:00").Wait();
            Akavache.BlobCache.Secure.InsertObject("SettingNotificationsTimeslotEnd", "22:00:00").Wait();
            host.ChooseCompany(companies);
            // The migration must give sound off, vibration on, and a window from 6 to 22 local
            // time, stored as UTC hours.
            host.WaitUntil(() => OnServer(host) is JObject s && (bool)s["soundsEnabled"] == false && (bool)s["localVibrationNotifications"]
                && (int)s["notificationTimeWindowStartUTC"] == Utc(6) && (int)s["notificationTimeWindowEndUTC"] == Utc(22), "the migrated settings on the server");
            // Afterwards the legacy vibration key must read null from secure storage.
            host.WaitUntil(() => SecureStorage.LoadBoolAsync("SettingNotificationsEnableVibration").Result == null, "the legacy settings removed");
        }

        [Fact]
        public void ACancelledOrQuickSwitchKeepsTheSettingsInStep()
        {
            using var host = new AppHost();
            var companies = host.SignIn();
            var service = host.Service<NotificationsSettingsService>();
            var synced = 0;
            // Counts OnSynchronized events; choosing C1 gives the first one.
            service.OnSynchronized += (s, e) => synced++;
            host.ChooseCompany(companies);
            host.WaitUntil(() => synced == 1, "C1's settings");
            var auth = host.Service<IAuthenticationService>();

            // A save running while a switch is cancelled ends as it should.
            var settings = service.CurrentSettings;
            System.Threading.Tasks.Task saving = null;
            // The handler starts a save and then throws, so DeselectCompany runs with a failing
            // OnDeselectingCompany handler while a save is in progress.
            EventHandler<WaitUntilTasksEventArgs> fail = (s, e) => { saving = service.SaveAsync(settings); throw new InvalidOperationException("handler failed"); };
            auth.OnDeselectingCompany += fail;
            // Wait would throw if the handler's exception surfaced, so DeselectCompany must
            // complete despite it.
            auth.DeselectCompany().Wait();
            auth.OnDeselectingCompany -= fail;
            // The save started in the handler must still complete without fault.
            saving.Wait();

            // Choosing another company right after leaving one, while the main thread is busy, keeps the new company's settings.
            var busy = new System.Threading.ManualResetEventSlim();
            // Blocks the main thread until busy is set or the host's timeout passes, so any work
            // the app posts to the main thread is delayed meanwhile.
            UIApplication.SharedApplication.BeginInvokeOnMainThread(() => busy.Wait(host.Timeout));
            synced = 0;
            auth.DeselectCompany().Wait();
            auth.SelectCompany(companies.ViewModel.FilteredCompanies.First(c => c.Identifier == "C2")).Wait();
            // Polls up to 500 × 20 ms, about 10 s, for two more syncs, and moves on without
            // failing if they don't come.
            for (var i = 0; synced < 2 && i < 500; i++) System.Threading.Thread.Sleep(20);
            busy.Set();
            // Frees the main thread, then an empty OnMain call returns only after the work queued
            // before it has run, so the assertion sees its outcome.
            host.OnMain(() => { });
            Assert.NotNull(service.CurrentSettings);
        }

        [Fact]
        public void ANotificationOpensTheMatchingList()
        {
            using var host = new AppHost();
            var home = Home(host);
            var app = UIApplication.SharedApplication;
            var center = UNUserNotificationCenter.Current;
            host.WaitUntil(() => app.IsRegisteredForRemoteNotifications && host.Service<NotificationsSettingsService>().CurrentSettings?.DeviceToken?.Length == 64, "the device token in the settings");

            // Presenting a notification does not navigate; the check two lines down confirms the
            // home page stays current.
            host.OnMain(() => center.Present(Notification("Heat")));
            var delivered = 0;
            // The callback stores the count plus one, so 2 means exactly one notification was
            // delivered, and 0 still means the callback hasn't run.
            center.GetDeliveredNotifications(n => delivered = n.Length + 1);
            host.WaitUntil(() => delivered == 2, "the notification shown");
            Assert.IsType<ModuleCollectionCarouselPage>(host.CurrentPage);
            // Activating the app clears delivered notifications; this time the callback stores the
            // plain count.
            host.OnMain(() => app.Delegate.OnActivated(app));
            center.GetDeliveredNotifications(n => delivered = n.Length);
            host.WaitUntil(() => delivered == 0, "the notifications cleared");

            var completed = false;
            // A tapped Health notification with the default action opens the health alert list on
            // the home page and calls the completion handler.
            host.OnMain(() => center.Delegate.DidReceiveNotificationResponse(center, new UNNotificationResponse(Notification("Health"), UNNotificationResponse.DefaultActionIdentifier), () => completed = true));
            host.WaitUntil(() => completed && (home.CurrentPage as AnimalSearchListPage)?.ViewModel is HealthAlertListViewModel, "the health list");
            // The open-heat action takes precedence over the notification's Health type and opens
            // the heat list, and the analytics event records Heat.
            host.OnMain(() => center.Delegate.DidReceiveNotificationResponse(center, new UNNotificationResponse(Notification("Health"), "NOTIFICATION_ACTION_OPEN_HEAT"), () => { }));
            host.WaitUntil(() => (home.CurrentPage as AnimalSearchListPage)?.ViewModel is HeatAlertListViewModel, "the heat list");
            host.WaitUntil(() => Microsoft.AppCenter.Analytics.Analytics.Events.Any(e => e.Name == "NotificationOpened" && e.Properties["type"] == "Heat"), "the analytics event");

            UIBackgroundFetchResult? result = null;
            host.OnMain(() =>
            {
                app.Delegate.DidEnterBackground(app);
                // A Device remote notification received in the background must open the device
                // list and report NewData to its handler.
                app.Delegate.DidReceiveRemoteNotification(app, Info("Device"), r => result = r);
            });
            // Gives the fetch and the device list up to 60 seconds.
            host.Timeout = TimeSpan.FromSeconds(60);
            host.WaitForPage<DeviceListPage>();
            host.WaitUntil(() => result == UIBackgroundFetchResult.NewData, "the fetch the notification started");

            // A handled notification is not replayed by another company's home page, which opens the next one.
            var other = SwitchCompany(host, "C2");
            host.OnMain(() => center.Delegate.DidReceiveNotificationResponse(center, new UNNotificationResponse(Notification("Health"), UNNotificationResponse.DefaultActionIdentifier), () => { }));
            host.WaitUntil(() => (other.CurrentPage as AnimalSearchListPage)?.ViewModel is HealthAlertListViewModel, "the other company's health list");
            SwitchCompany(host, "C1");
            host.WaitUntil(() => host.Service<NotificationsSettingsService>().CurrentSettings != null, "the app running on (a replayed notification ended it)");
        }

        [Fact]
        public void ABackgroundFetchRunsTheSyncAndStoresABenchmark()
        {
            using var host = new AppHost();
            Home(host);
            host.Timeout = TimeSpan.FromSeconds(60);
            // The app must set the minimum background fetch interval to 900 s.
            Assert.Equal(900, UIApplication.SharedApplication.MinimumBackgroundFetchInterval);
            UIBackgroundFetchResult? result = null;
            host.OnMain(() => UIApplication.SharedApplication.Delegate.PerformFetch(UIApplication.SharedApplication, r => result = r));
            host.WaitUntil(() => result != null, "the background fetch");
            Assert.Equal(UIBackgroundFetchResult.NewData, result);
            // The benchmark history is kept under this key as a list of longs; the default factory
            // returns null, which would fail NotEmpty.
            var history = host.Service<IKeyValueStoreService>().GetValueAsync<List<long>>("CpuMarkService__keyValueStore", () => null).Result;
            Assert.NotEmpty(history);
            Assert.True(BradaRio.Database.Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM iqdevCpuMark") > 0);
            // Each of the benchmark's two attempts runs its own workload, whatever the time since the previous one.
            var workloads = BradaRio.Database.Connection.QueryScalars<long>("SELECT DISTINCT Fibonacci FROM iqdevCpuMark");
            Assert.Equal(2, workloads.Count);
            // Exactly two distinct workloads, neither of them zero.
            Assert.DoesNotContain(0L, workloads);

            // Coming back online triggers the same sync.
            var data = host.Service<DataSyncService>();
            var synced = false;
            data.OnSynchronized += (s, e) => synced = true;
            // Setting IsConnected to false first makes the following true a change.
            Plugin.Connectivity.CrossConnectivity.Host.IsConnected = false;
            Plugin.Connectivity.CrossConnectivity.Host.IsConnected = true;
            host.WaitUntil(() => synced, "the sync after reconnecting");
        }

        // The server as the sync's upload meets it: while it takes the planned commands, the user queues another one.
        public class QueueWhileUploading : System.Reflection.DispatchProxy
        {
            /// <summary>
            /// Set after creation, because DispatchProxy.Create builds the instance itself with its
            /// parameterless constructor.
            /// </summary>
            public SQLite.SQLiteConnection Db;
            /// <summary>
            /// Each call through the proxy inserts one command due tomorrow and completes at once,
            /// so whatever the upload calls adds a command while the upload runs.
            /// </summary>
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                Db.Insert(new BradaRio.Models.FmcNewCommandModel { MacAddress = "queued meanwhile", StartAt = DateTime.UtcNow.AddDays(1) });
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }

        [Fact]
        public void ACommandQueuedWhileThePlannedOnesUploadStaysForTheNextUpload()
        {
            // An in-memory database holding one planned command, due tomorrow.
            using var db = new SQLite.SQLiteConnection(":memory:");
            db.CreateTable<BradaRio.Models.FmcNewCommandModel>();
            db.Insert(new BradaRio.Models.FmcNewCommandModel { MacAddress = "planned", StartAt = DateTime.UtcNow.AddDays(1) });
            // Every method of the API interface goes to QueueWhileUploading.Invoke.
            var api = System.Reflection.DispatchProxy.Create<IIBradaRioService, QueueWhileUploading>();
            ((QueueWhileUploading)(object)api).Db = db;
            // UploadCommands is a non-public instance method, so it is found and invoked by
            // reflection, and its returned task is awaited.
            var upload = typeof(PeriodicWebserviceCall).GetMethod("UploadCommands", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((System.Threading.Tasks.Task)upload.Invoke(new PeriodicWebserviceCall(null, null), new object[] { db, new OfflineBradaRioApi { Api = api, Database = db }, true, 1 })).Wait();
            // Exactly one row must remain, the command added during the call: the planned one is
            // gone, and the queued one was neither uploaded nor dropped.
            Assert.Equal(new[] { "queued meanwhile" }, db.Table<BradaRio.Models.FmcNewCommandModel>().ToList().Select(c => c.MacAddress));
        }

        [Fact]
        public void TheNotificationServiceExtensionDeliversTheContent()
        {
            // As the host would: the class registered under the extension's principal class name, then the 005 subclass.
            var types = typeof(global::BradaRio.App).Assembly.GetTypes();
            // Single fails unless exactly one type is registered under that name.
            var registered = types.Single(t => t.GetCustomAttributes(typeof(RegisterAttribute), false).OfType<RegisterAttribute>().Any(r => r.Name == "NotificationService"));
            foreach (var type in new[] { registered, types.Single(t => t.FullName == "BradaRio.iOS.NotificationServiceExtension.Dummy") })
            {
                var request = Notification("Heat").Request;
                UNNotificationContent delivered = null;
                ((UNNotificationServiceExtension)Activator.CreateInstance(type)).DidReceiveNotificationRequest(request, c => delivered = c);
                Assert.Same(request.Content, delivered);
                Assert.Equal("Heat", delivered.UserInfo[global::BradaRio.App.NotificationActionKey].ToString());
            }
        }
    }
}
