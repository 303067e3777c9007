/*
 * Backs the side menu: it shows the selected company's name, switches company or logs out and then
 * raises events for the host, and builds one command per menu entry. Most entry commands come from
 * Open, which creates a new page, closes the menu when the main page is a MasterDetailPage and
 * pushes the page onto the detail navigation. Open also clears the entry's Is…ViewActive flag
 * whenever its page disappears. Find My Cow instead delegates to a native navigation service, and
 * Input only toggles the expansion of a submenu.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Plugin.Connectivity;
using Akavache;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Microsoft.Extensions.FileProviders;
using Splat;
using Plugin.DeviceInfo;
using Acr.UserDialogs;
using Evsanix.BarcodePicker.Unified;
using Evsanix.BarcodePicker.Unified.Abstractions;
using BradaRio.Utilities;
using BradaRio.Core.Interfaces;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Views;


namespace BradaRio.ViewModels
{
    public class MenuViewModel : ReactiveObject
    {
        [Reactive]
        public string SelectedCompany { set; get; }

        public ReactiveCommand<Unit, Unit> ChangeSelectedCompany { get; private set; }
        public ReactiveCommand<Unit, Unit> LogoutCommand { get; private set; }
        ReactiveCommand<Unit, Unit> gotoAppLogs;
        ReactiveCommand<Unit, Unit> gotoSystemLogs;

        /// <summary>
        /// Raised only after DeselectCompany completes; if that call throws, subscribers are not
        /// notified.
        /// </summary>
        public event EventHandler OnSwitchCompany;
        /// <summary>
        /// Raised only after logout and after the local blob cache has been emptied, in that order.
        /// </summary>
        public event EventHandler OnLogout;

        [Reactive] public bool IsInputMenuExpanded { get; set; }
        [Reactive] public bool IsAboutViewActive { get; set; }
        [Reactive] public bool IsFindMyCowViewActive { get; set; }
        [Reactive] public bool IsDeviceListViewActive { get; set; }
        [Reactive] public bool IsSettingsViewActive { get; set; }
        [Reactive] public bool IsGroupNutritionListViewActive { get; set; }
        [Reactive] public bool IsDelinkingViewActive { get; set; }
        [Reactive] public bool IsLinkingViewActive { get; set; }
        [Reactive] public bool IsBehaviourAroundEventViewActive { get; set; }

        public ReactiveCommand<Unit, Unit> InputCommand { get; }
        public ReactiveCommand<Unit, Unit> AboutCommand { get; }
        public ReactiveCommand<Unit, Unit> FindMyCowCommand { get; }
        public ReactiveCommand<Unit, Unit> DeviceListCommand { get; }
        public ReactiveCommand<Unit, Unit> SettingsCommand { get; }
        public ReactiveCommand<Unit, Unit> GroupNutritionListCommand { get; }
        public ReactiveCommand<Unit, Unit> DelinkingCommand { get; }
        public ReactiveCommand<Unit, Unit> LinkingCommand { get; }
        public ReactiveCommand<Unit, Unit> BehaviourAroundEventCommand { get; }
        public ReactiveCommand<Unit, Unit> SwitchCompanyCommand => ChangeSelectedCompany;

        public MenuViewModel(IAuthenticationService authenticationService = null, IAuthorizationService authorizationService = null)
        {
            var authService = authenticationService ?? Locator.Current.GetService<IAuthenticationService>();
            var authorization = authorizationService ?? Locator.Current.GetService<IAuthorizationService>();
            // If there is no authentication service or no current company, SelectedCompany stays
            // null.
            SelectedCompany = authService?.CurrentCompany?.Name;

            ChangeSelectedCompany = ReactiveCommand.CreateFromTask(async () =>
            {
                await authService.DeselectCompany();
                OnSwitchCompany?.Invoke(this, EventArgs.Empty);
            });
            LogoutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await authService.Logout();
                // Invalidating the whole LocalMachine cache stops the next session from reading
                // data cached for this one; if Logout throws, this step and OnLogout are skipped.
                await BlobCache.LocalMachine.InvalidateAll();
                OnLogout?.Invoke(this, EventArgs.Empty);
            });

            // Only flips the flag; no page is opened.
            InputCommand = ReactiveCommand.Create(() => { IsInputMenuExpanded = !IsInputMenuExpanded; });
            AboutCommand = Open(() => new AboutPage(authorization), x => x.IsAboutViewActive);
            // Built without Open, so this entry has no active flag to clear.
            FindMyCowCommand = ReactiveCommand.Create(() => DependencyService.Get<INativeNavigation>().OpenFindMyCow());
            // Each run creates a fresh page and view model, so no state carries over between
            // visits.
            DeviceListCommand = Open(() => new DeviceListPage(new DeviceListViewModel(), authorization), x => x.IsDeviceListViewActive);
            SettingsCommand = Open(() => new SettingsPage(authorization), x => x.IsSettingsViewActive);
            GroupNutritionListCommand = Open(() => new GroupNutritionListPage(), x => x.IsGroupNutritionListViewActive);
            DelinkingCommand = Open(() => new DelinkingSelectCowPage(new DelinkingSelectCowViewModel()), x => x.IsDelinkingViewActive);
            LinkingCommand = Open(() => new LinkingSelectCowPage(new LinkingSelectCowViewModel()), x => x.IsLinkingViewActive);
            BehaviourAroundEventCommand = Open(() => new BehaviourAroundEventChartCollectionPage(), x => x.IsBehaviourAroundEventViewActive);
        }

        // Shows the page in the detail of the home page, and clears the menu's flag when the page is left.
        private ReactiveCommand<Unit, Unit> Open(Func<Page> createPage, System.Linq.Expressions.Expression<Func<MenuViewModel, bool>> activeFlag)
        {
            // activeFlag must be a direct property access such as x => x.IsAboutViewActive; any
            // other body makes these casts throw while the constructor builds the commands.
            var flag = (System.Reflection.PropertyInfo)((System.Linq.Expressions.MemberExpression)activeFlag.Body).Member;
            return ReactiveCommand.CreateFromTask(async () =>
            {
                // A null page fails the command with InvalidOperationException, which surfaces on
                // ThrownExceptions.
                var page = createPage() ?? throw new InvalidOperationException("No page registered for this menu entry");
                // The flag is reset through reflection on this instance each time the page raises
                // Disappearing.
                page.Disappearing += (sender, args) => flag.SetValue(this, false);
                // With a MasterDetailPage, the menu is hidden and the page goes onto the detail's
                // stack; otherwise it is pushed with the main page's own navigation.
                var home = Application.Current.MainPage as MasterDetailPage;
                if (home != null)
                {
                    home.IsPresented = false;
                }
                await (home?.Detail.Navigation ?? Application.Current.MainPage.Navigation).PushAsync(page);
            });
        }
    }
}
