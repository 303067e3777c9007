/*
 * Builds the home page's menu and module carousel from one authorization service and ties their
 * lifetime to this view model. The menu's page commands are merged into one stream that activates
 * the activator and disposes the activation at once. That subscription and the carousel share one
 * CompositeDisposable, so Dispose releases both.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BradaRio.Services;
using ReactiveUI;
using Splat;

namespace BradaRio.ViewModels
{
    public class MasterDetailHomePageViewModel : ReactiveObject, IActivatableViewModel, IDisposable
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// The explicit interface member returns the same activator as the public property.
        /// </summary>
        ViewModelActivator IActivatableViewModel.Activator => Activator;

        public IAuthorizationService AuthorizationService { get; }

        public MenuViewModel Menu { get; }

        public ModuleCollectionCarouselViewModel Modules { get; }

        public MasterDetailHomePageViewModel(IAuthorizationService authorizationService)
        {
            AuthorizationService = authorizationService;
            Menu = new MenuViewModel(authorizationService: authorizationService);
            // The carousel gets the DataSyncService registered with Splat. The locator gives null
            // when none is registered.
            Modules = new ModuleCollectionCarouselViewModel(Locator.Current.GetService<DataSyncService>());

            // Each page opened from the menu activates the home page's detail, which closes the menu.
            Observable.Merge(Menu.AboutCommand, Menu.FindMyCowCommand, Menu.DeviceListCommand, Menu.SettingsCommand,
                    Menu.GroupNutritionListCommand, Menu.DelinkingCommand, Menu.LinkingCommand, Menu.BehaviourAroundEventCommand)
                .Subscribe(_ => Activator.Activate().Dispose())
                .DisposeWith(_disposables);
            // Disposing this view model also disposes the carousel.
            _disposables.Add(Modules);
        }

        public void Dispose()
        {
            // CompositeDisposable ignores repeated Dispose calls and disposes anything added later
            // at once.
            _disposables.Dispose();
        }
    }
}
