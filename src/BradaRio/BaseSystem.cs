/*
 * Builds the app's service graph on a shared singleton and registers it in Splat's locator. Init
 * loads the embedded appsettings.json, opens the SQLite database, then builds the services in
 * dependency order: base URL, authentication, authorization, API factories, sync, analytics, and
 * notification settings. Each is registered as a constant. The console logger and the
 * unobserved-task handler are set only on the first call. Later calls rebuild the configuration
 * and register new instances, and Splat's GetService returns the latest registration.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using BradaRio.Core;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;

using Akavache;

using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Configuration;

using NControl.Controls;

using Newtonsoft.Json;

using OxyPlot;

using Plugin.Connectivity;

using Refit;

using Splat;

using ReactiveUI;
using ReactiveUI.Legacy;

using Polly;

using BradaRio.Translations;

namespace BradaRio
{
    public class BaseSystem : IEnableLogger
    {
        private static BaseSystem _instance;
        public static BaseSystem Instance
        {
            // Created on first access and reused afterwards.
            get { return _instance ??= new BaseSystem(); }
        }

        bool _initialized;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseSystem()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Init()
        {
            var r = Locator.CurrentMutable;
            if (!_initialized)
            {
                _initialized = true;
                // The console logger is registered before anything else in Init logs.
                r.RegisterConstant<ILogger>(new AppDelegate.ConsoleLogger { Level = LogLevel.Info });
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            }
            // appsettings.json is read from the assembly's embedded resources under the root
            // namespace; it is required, and reload on change is off.
            Configuration = new ConfigurationBuilder().AddJsonFile(new EmbeddedFileProvider(typeof(BaseSystem).Assembly, "BradaRio"), "appsettings.json", false, false).Build();
            // Open does nothing when the path is unchanged since the static constructor opened it.
            Database.Open();
            // The BRADARIO_API_URL environment variable, when set, takes priority over the
            // configured ApiBaseUrl; settings.json in the cache directory is passed along with it.
            var baseUrl = new ApiBaseUrlService(System.IO.Path.Combine(BlobCache.DataDirectory, "settings.json"), System.Environment.GetEnvironmentVariable("BRADARIO_API_URL") ?? Configuration["ApiBaseUrl"]);
            var authApi = new BradaRioAuthApiServiceFactory(baseUrl);
            // Order matters: each service receives instances built on the lines above it.
            var auth = new AuthenticationService(authApi);
            var authorization = new AuthorizationService(auth);
            var api = new BradaRioApiServiceFactory(baseUrl, auth);
            var keyValueStore = new BradaRio.Infrastructure.iOS.NSUserDefaultsKeyValueStoreService();
            var sync = new BackgroundSyncService();
            var cpuMark = new CpuMarkService(keyValueStore, sync);
            var analytics = new AnalyticsService(auth, cpuMark, Configuration);
            var legacy = new LegacyNotificationSettingService();
            var gui = new UserGuiService();
            var native = new BradaRio.Utilities.NativeNotifications();
            r.RegisterConstant<IConfiguration>(Configuration);
            r.RegisterConstant<BradaRio.Core.Interfaces.IApiBaseUrlService>(baseUrl);
            r.RegisterConstant<IBradaRioAuthApiServiceFactory>(authApi);
            r.RegisterConstant<IAuthenticationService>(auth);
            r.RegisterConstant<IAuthorizationService>(authorization);
            r.RegisterConstant<IBradaRioApiServiceFactory>(api);
            r.RegisterConstant<IBlobCache>(BlobCache.LocalMachine);
            r.RegisterConstant<BradaRio.Core.Interfaces.IKeyValueStoreService>(keyValueStore);
            r.RegisterConstant<IBackgroundSyncService>(sync);
            r.RegisterConstant(cpuMark);
            r.RegisterConstant<IAnalyticsService>(analytics);
            r.RegisterConstant(new DataSyncService(sync, auth));
            r.RegisterConstant<ILegacyNotificationSettingService>(legacy);
            r.RegisterConstant<IUserGuiService>(gui);
            r.RegisterConstant<BradaRio.Utilities.INativeNotifications>(native);
            // Built last because it takes nine of the services above.
            r.RegisterConstant(new NotificationsSettingsService(legacy, auth, authorization, sync, api, gui, keyValueStore, native, analytics));
            // Uses Register instead of RegisterConstant, so each resolve creates a new settings
            // page.
            r.Register(() => new BradaRio.Views.PushNotificationSettingsPage(), typeof(IViewFor<BradaRio.ViewModels.PushNotificationSettingsViewModel>));
            r.RegisterConstant<IAboutProvider>(new AboutProvider());
            r.RegisterConstant<IConfigurationService>(new ConfigurationService());
            r.RegisterConstant<Acr.UserDialogs.IUserDialogs>(Acr.UserDialogs.UserDialogs.Instance);
            r.RegisterConstant(new BradaRio.Views.UserDialogsWrapper());
            r.RegisterConstant(new PeriodicWebserviceCall(authorization, auth));
            // The same notifications instance also goes to Xamarin.Forms' DependencyService, so
            // both lookups return one object.
            Xamarin.Forms.DependencyService.RegisterSingleton<BradaRio.Utilities.INativeNotifications>(native);
        }

        public IConfiguration Configuration { get; private set; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs args)
        {
            this.Log().Warn(args.Exception, "Unobserved task exception");
            // Marking the exception observed means it is only logged.
            args.SetObserved();
        }
    }
}
