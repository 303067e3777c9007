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
        private ReactiveCommand<object, Unit> _navigateToContentPage;
        private ReactiveCommand<Unit, Unit> _loadAnimalListCommand;
        private readonly AnimalStore LocalDatabase = new AnimalStore();

        [Reactive]
        public GroupModel SelectedGroup { get; set; }

        public IObservable<string> PendingGoal =>
            Observable.Defer(() => (IObservable<string>)(Application.Current as App)?.PendingGoalPageSubject ?? Observable.Empty<string>());

        public ReactiveCommand<Unit, Unit> LoadAnimalListCommand =>
            _loadAnimalListCommand ??= ReactiveCommand.CreateFromTask(ReloadAllAnimalsFromDatabase);

        // Pushes the page registered (Splat: IViewFor<TPageModel>) for the given page model.
        public ReactiveCommand<object, Unit> NavigateToContentPage =>
            _navigateToContentPage ??= ReactiveCommand.CreateFromTask<object, Unit>(async pageModel =>
            {
                var view = ViewLocator.Current.ResolveView(pageModel) ?? throw new InvalidOperationException($"No page registered for {pageModel?.GetType().Name}");
                view.ViewModel = pageModel;
                var navigation = (Application.Current.MainPage as MasterDetailPage)?.Detail.Navigation ?? Application.Current.MainPage.Navigation;
                await navigation.PushAsync((Page)view);
                return Unit.Default;
            });

        private static IConnectivity CurrentConnection => CrossConnectivity.Current;

        private void ApplyOrder(List<AnimalModel> ordered)
        {
            for (var index = 0; index < ordered.Count; index++)
            {
                AllAnimalsReactiveList.Move(AllAnimalsReactiveList.IndexOf(ordered[index]), index);
            }
        }

        private void LoadDemoAnimals()
        {
            AllAnimalsReactiveList.Clear();
        }

        // The animals of the selected company, fetched from the server and kept in the local cache for offline use.
        private sealed class AnimalStore
        {
            private const string AnimalsKey = "carousel_animals";
            private List<AnimalModel> _animals;

            private static Task<IIBradaRioService> Api() => Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();

            public async Task SynchronizeAsync()
            {
                _animals = await (await Api()).GetAnimalModels();
                await BlobCache.LocalMachine.InsertObject(AnimalsKey, _animals, TimeSpan.FromDays(30));
            }

            public async Task<List<AnimalModel>> UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync(bool modifuniquequery = true)
            {
                return _animals ??= await BlobCache.LocalMachine.GetObject<List<AnimalModel>>(AnimalsKey)
                    .Catch<List<AnimalModel>, Exception>(_ => Observable.Return(new List<AnimalModel>()));
            }

            public async Task<List<AnimalModel>> UpdateAllStoredAnimalListsAndReturnAnimalModelsAsync()
            {
                var animals = await UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync();
                if (CurrentConnection.IsConnected)
                {
                    var alerts = (await (await Api()).GetAlerts()).ToLookup(a => a.AnimalId);
                    animals.ForEach(a => a.Alerts = alerts[a.AnimalId].ToList());
                    await BlobCache.LocalMachine.InsertObject(AnimalsKey, animals, TimeSpan.FromDays(30));
                }
                return animals;
            }

            public async Task<List<AnimalModel>> GetAllAnimalsAsync(bool checkalertslist)
            {
                var animals = await UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync();
                return checkalertslist ? animals.Where(a => a.Alerts != null).ToList() : animals;
            }
        }

        private static class Log
        {
            public static void Debug(string message) => LogHost.Default.Debug(message);
            public static void Information(string message, params object[] args) => LogHost.Default.Info(string.Format(message, args));
            public static void Warning(string message) => LogHost.Default.Warn(message);
            public static void Warning(Exception exception, string message) => LogHost.Default.Warn(exception, message);
            public static void Error(Exception exception, string message) => LogHost.Default.Error(exception, message);
        }

        private static class LogExceptionHelper
        {
            public static void LogException(Exception exception) => Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
        }
    }
}
