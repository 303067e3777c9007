using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Splat;

namespace BradaRio.Translations
{
    public static class TranslationExtension
    {
        static readonly System.Resources.ResourceManager[] Tables =
            { AppResources.ResourceManager, Translations.ResourceManager, Strings.ResourceManager, Word.ResourceManager, TranslationKeys.ResourceManager };

        public static string Translate(this string key) =>
            Tables.Select(t => t.GetString(key)).FirstOrDefault(s => s != null) ?? key;
    }
}

namespace BradaRio.Services
{
    public partial class PeriodicWebserviceCall
    {
        public enum CallStatus { None, RemoteSucceededWithChanges, RemoteSucceededWithoutChanges, LocalSucceededWithChanges, RemoteDataIncompleteSucceededWithChanges, Failed }
    }
}

namespace BradaRio.ViewModels
{
    public static class RxPatterns
    {
        public static AnimalsWebserviceCall WebserviceCall { get; } = new AnimalsWebserviceCall();

        public static bool IsConnected => CrossConnectivity.Current.IsConnected;

        public static IObservable<PhysicalGroupModel> PhysicalGroups() =>
            Observable.FromAsync(async () => (await (await ModuleLocator.ModuleLocator.Service).GetPhysicalGroups()).Groups)
                .SelectMany(groups => groups ?? new List<PhysicalGroupModel>());

        public static string ApiDate(DateTimeOffset date) => date.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }

    public static class Constants
    {
        public const int WHEN_ANY_VALUE_THROTTLE_TIME = 300;
    }

    public static class EnumTypeToKeyValuePairFilter
    {
        public static IList<KeyValuePair<string, string>> GetKeyValuePairsFromEnum(Type enumType) =>
            Enum.GetValues(enumType).Cast<object>().Select(v => new KeyValuePair<string, string>(v.ToString(), Convert.ToInt32(v).ToString())).ToList();
    }

    // The open-cow list's form: a JSON template whose "filtering" and "sorting" placeholders ParseForm fills.
    public class DynamicFilteringViewModel
    {
        public string JsonCamelCaseContractResolver { get; set; } = "";
        public string ParsedJsonFormFilters { get; set; } = "{\"filtering\",\"sorting\"";
        public string ParsedJsonFormGroup { get; set; } = "}";
    }

    public class ActiveGroupsViewModel
    {
        public object Filter { get; private set; }

        public void ConstructFilter(object owner, object filter) => Filter = filter;
    }

    // Keeps the last answer of a call as a JSON file, so charts show it while offline.
    public class JsonFileService
    {
        readonly string _folder = Path.Combine(Akavache.BlobCache.DataDirectory, "json");

        string PathOf(string key) => Path.Combine(_folder, string.Concat(key.Split(Path.GetInvalidFileNameChars())) + ".json");

        public T Load<T>(string key, out bool found)
        {
            found = File.Exists(PathOf(key));
            return found ? JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(key))) : default;
        }

        public bool Compare(string key, object value) =>
            File.Exists(PathOf(key)) && File.ReadAllText(PathOf(key)) == JsonConvert.SerializeObject(value);

        public void Save(string key, object value)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(value));
        }
    }

    // Runs the sync (PeriodicWebserviceCall: the company's herd into the SQLite database) and reads the animals back from it;
    // callers arriving while a load runs share it. CallStatus tells whether the last call brought changes.
    public class AnimalsWebserviceCall
    {
        readonly object _lock = new object();
        Task<IList<AnimalModel>> _running;
        PeriodicWebserviceCall _sync;
        IAuthorizationService _syncAuthorization;
        string _lastIds;

        public PeriodicWebserviceCall.CallStatus CallStatus { get; private set; }

        public Task<IList<AnimalModel>> ExecuteAndLoadAnimalsAsync(IAuthorizationService authorization, string orderBy)
        {
            lock (_lock)
            {
                return _running != null && !_running.IsCompleted ? _running : _running = Task.Run(() => LoadAsync(authorization, orderBy));
            }
        }

        async Task<IList<AnimalModel>> LoadAsync(IAuthorizationService authorization, string orderBy)
        {
            var remote = RxPatterns.IsConnected && authorization != null;
            try
            {
                if (remote && _syncAuthorization != authorization)
                {
                    _syncAuthorization = authorization;
                    _sync = Locator.Current.GetService<PeriodicWebserviceCall>() ?? new PeriodicWebserviceCall(authorization, Locator.Current.GetService<IAuthenticationService>());
                    _sync.IncrementalSyncCommand.ThrownExceptions.Subscribe(ex => LogHost.Default.Warn(ex, "Sync failed; the stored herd is shown"));
                }
                remote = remote && await _sync.IncrementalSyncCommand.Execute().Catch(Observable.Return(false));
                var animals = PeriodicWebserviceCall.LoadAnimals(await AppState.GetDatabase().ConfigureAwait(false));
                var ordered = orderBy == "MotionIndex" ? animals.OrderByDescending(a => a.Intensity).ToList() : animals;
                var ids = string.Join(",", ordered.Select(a => $"{a.IdAnimal}:{a.Intensity}:{a.DeviceIdentifier}:{a.DaysInLactation}"));
                CallStatus = ids == _lastIds
                    ? remote ? PeriodicWebserviceCall.CallStatus.RemoteSucceededWithoutChanges : PeriodicWebserviceCall.CallStatus.None
                    : remote ? PeriodicWebserviceCall.CallStatus.RemoteSucceededWithChanges : PeriodicWebserviceCall.CallStatus.LocalSucceededWithChanges;
                _lastIds = ids;
                return ordered;
            }
            catch
            {
                CallStatus = PeriodicWebserviceCall.CallStatus.Failed;
                throw;
            }
        }
    }
}

namespace ModuleLocator
{
    public static class ModuleLocator
    {
        public static Task<IIBradaRioService> Service => Locator.Current.GetService<IBradaRioApiServiceFactory>()?.GetInstance();

        public static BradaRio.ViewModels.JsonFileService JsonService { get; } = new BradaRio.ViewModels.JsonFileService();

        public static class Services
        {
            public static IAuthorizationService AuthorizationService => Locator.Current.GetService<IAuthorizationService>();
        }
    }
}
