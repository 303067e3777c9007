using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Enums;
using BradaRio.Models;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public interface IDisposedCallback
    {
        event EventHandler Disposed;
    }

    // Page navigation by view model: the page is the one whose constructor takes the view model (or the named arguments).
    public static class Nav
    {
        private static INavigation Navigation =>
            (Application.Current.MainPage as MasterDetailPage)?.Detail?.Navigation ?? Application.Current.MainPage.Navigation;

        public static Task Navigate<TVm>() where TVm : class
        {
            var vm = Locator.Current.GetService<TVm>() ?? Activator.CreateInstance<TVm>();
            var page = typeof(Nav).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetConstructors())
                .First(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == typeof(TVm))
                .Invoke(new object[] { vm });
            return Navigation.PushAsync((Page) page);
        }

        public static IObservable<Unit> NavigateTo<TPage, TVm>(object arguments) where TPage : Page
        {
            return Observable.FromAsync(() =>
            {
                var page = (Page) Create(typeof(TPage), arguments);
                page.BindingContext = Create(typeof(TVm), arguments);
                return Navigation.PushAsync(page);
            });
        }

        public static Task GoBack() => Navigation.PopAsync();

        public static Task Push(Page page) => Navigation.PushAsync(page);

        private static object Create(Type type, object arguments)
        {
            var values = arguments.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(arguments));
            var ctor = type.GetConstructors(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .First(c => c.GetParameters().All(p => values.ContainsKey(p.Name) || p.HasDefaultValue));
            return ctor.Invoke(ctor.GetParameters().Select(p => values.TryGetValue(p.Name, out var v) ? v : p.DefaultValue).ToArray());
        }
    }

    public enum ScanType
    {
        None,
        BLL,
        QR
    }

    public class LinkingBomb
    {
    }

    public static class AppFlagsAndData
    {
        public static ScanType LastScanType { get; set; }
    }

    public enum ModuleListPageState
    {
        Search
    }

    public static class Goals
    {
        public const string SwitchToSearch = nameof(SwitchToSearch);
    }

    public enum BehaviourAroundEventChartCollectionPageState
    {
        EnterParameter,
        Display
    }

    public class ApplicationSettings
    {
        public int AnimalModuleCarouselPosition { get; set; }
        public int CowDetailsCarouselPosition { get; set; }
        public bool IsSeperationT1D { get; set; }
        public int BehaviourAroundEventCarouselPosition { get; set; }
    }

    public static class BradaRioGlobals
    {
        public const string PersistantApplicationSettingsKey = "PersistantApplicationSettings";
    }

    public static class AkavacheService
    {
        public static Task<T> GetFromUserAccount<T>() where T : new() =>
            BlobCache.UserAccount.GetObject<T>(BradaRioGlobals.PersistantApplicationSettingsKey)
                     .Catch<T, KeyNotFoundException>(_ => Observable.Return(new T())).ToTask();

        // The stored settings, or new ones when none are stored yet.
        public static T GetLatestObject<T>(this IBlobCache cache) where T : new() =>
            cache.GetObject<T>(BradaRioGlobals.PersistantApplicationSettingsKey)
                 .Catch<T, KeyNotFoundException>(_ => Observable.Return(new T())).Wait();

        public static IObservable<GroupModel> ToEmptyGroupModelObservable(this GroupState state) =>
            Observable.Return(state == GroupState.Ready ? new GroupModel() : null);
    }

    public static class CowListViewSettings
    {
        public static AnimalListFieldType FirstListField { get; set; } = AnimalListFieldType.FertilityState;
        public static AnimalListFieldType SecondListField { get; set; } = AnimalListFieldType.DaysInMilking;
        public static AnimalListFieldType ThirdListField { get; set; } = AnimalListFieldType.LactationNumber;
        public static AnimalListFieldType FourthListField { get; set; } = AnimalListFieldType.Age;
        public static bool ShowAlertIndicators { get; set; } = true;
    }

    public static class Alert
    {
        public const string HeatIcon = "alert_heat.svg";
        public const string HealthIcon = "alert_health.svg";
        public const string AnyIcon = "cow_probable_alert.svg";
    }

    // Each row field shows its icon on the left and the AnimalListItemModel property of the same name on the right.
    public class CowListString
    {
        public static CowListString Instance { get; } = new CowListString();

        public class FieldDetails
        {
            public Func<AnimalListItemModel, string> SourceLeft { get; set; }
            public Func<AnimalListItemModel, string> SourceRight { get; set; }
            public string TextPathLeft { get; set; }
            public string TextPathRight { get; set; }
        }

        public FieldDetails GetFieldDetails(AnimalListFieldType type) => new FieldDetails
        {
            SourceLeft = _ => $"BradaRio.Images.field_{type}.svg",
            TextPathRight = type.ToString()
        };
    }
}

namespace BradaRio.Views
{
    public interface IAnimalListTabView
    {
        Task SortLists();
    }

    public interface ModularPageWithAnimalList
    {
        IAnimalListTabView AnimalListTabView { get; }
    }

    public enum Images
    {
        Menu_FindMyCow,
        Menu_Devices,
        Menu_Settings,
        Menu_About
    }

    public static class ImageResources
    {
        public static string GetImage(Images image) => $"{image.ToString().ToLowerInvariant()}.png";
    }
}
