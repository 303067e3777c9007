/*
 * Builds the side menu from the logged-in user's roles, permissions and modules, and runs the
 * chosen entry's handler when it is selected. Entries are created once in the constructor.
 * UpdateMenuItems derives the visible list from them, hiding indented entries unless the view
 * model reports the input menu as expanded. Navigation handlers run a view-model command and then
 * refresh the list, and most of them first set an active-view flag. The view model must be
 * assigned before any entry is chosen, because the handlers use it without a null check.
 */
using BradaRio.Services;
using BradaRio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using BradaRio.Enums;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        #region Fields

        private MenuViewModel _viewModel;
        /// <summary>
        /// Holds the full list in constructor order, including the indented input entries. Only a
        /// filtered copy is handed to the ListView.
        /// </summary>
        private readonly List<MenuPageItem> _menuItems;
        #endregion

        public MenuViewModel ViewModel
        {
            // Assigning the view model refreshes the list so the input entries match its expanded
            // state.
            set
            {
                _viewModel = value;
                BindingContext = value;    
                UpdateMenuItems();
            }
        }

        #region Constructors

        public MenuPage(IAuthorizationService authorizationService)
        {
            InitializeComponent();
            var menuItems = new List<MenuPageItem>();

            // Role checks decide which entries exist, and super users pass every role check. For
            // example, a company admin without the delinking permission gets device list, input
            // and linking, but not delinking.
            if (authorizationService.IsLoggedInShepherd || authorizationService.IsLoggedInSuperUser)
            {
                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_FindMyCow_Title, Icon = ImageResources.GetImage(Images.Menu_FindMyCow), Handler = NavigateToFindMyCowPage });
            }
            if (authorizationService.IsLoggedInCompanyAdmin || authorizationService.IsLoggedInSuperUser)
            {
                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_DeviceList_Title, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = NavigateToDeviceListPage });
                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_Input_Title, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = ToggleInputMenu });
                if (authorizationService.HasPermission(Permissions.Ontkoppelen) || authorizationService.IsLoggedInSuperUser)
                {
                    menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_DelinkingList_Title, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = NavigateToDelinkingPage, Indented = true });
                }

                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_LinkingList_Title, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = NavigateToLinkingPage, Indented = true });
            }

            // A nutrition entry needs both the nutrition module and its own permission, unless the
            // user is a super user.
            var nutrition = authorizationService.HasModule(Modules.Voeding);
            if (authorizationService.IsLoggedInSuperUser || (nutrition && authorizationService.HasPermission(Permissions.VoedingGroepsoverzicht)))
            {
                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_Group_Nutrition_List, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = NavigateToGroupNutritionListPage });
            }
            if (authorizationService.IsLoggedInSuperUser || (nutrition && authorizationService.HasPermission(Permissions.VoedingGedragRondomGebeurtenis)))
            {
                menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_BehaviourAroundEvent_Title, Icon = ImageResources.GetImage(Images.Menu_Devices), Handler = NavigateToBehavioursAroundEvent });
            }

            // Settings, about, switch company and logout are added for every user, always at the
            // end of the list.
            var settingsPageItem = new MenuPageItem { Title = Strings.Label_Menu_Settings_Title, Icon = ImageResources.GetImage(Images.Menu_Settings), Handler = NavigateToSettingsPage };
            menuItems.Add(settingsPageItem);

            var aboutPageItem = new MenuPageItem { Title = Strings.Label_Menu_About_Title, Icon = ImageResources.GetImage(Images.Menu_About), Handler = NavigateToAboutPage };
            menuItems.Add(aboutPageItem);
            menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_SwitchCompany_Title, Icon = ImageResources.GetImage(Images.Menu_Settings), Handler = SwitchCompany });
            menuItems.Add(new MenuPageItem { Title = Strings.Label_Menu_Logout_Title, Icon = ImageResources.GetImage(Images.Menu_Settings), Handler = Logout });
            
            MenuItems.ItemsSource = _menuItems = menuItems;
            // About is preselected before ItemSelected is hooked up, so this selection runs no
            // handler. The next refresh clears it.
            MenuItems.SelectedItem = aboutPageItem;
            MenuItems.ItemSelected += OnMenuItemSelected;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Null selections, such as those caused by clearing SelectedItem, are skipped, so clearing
        /// the selection does not trigger another handler.
        /// </summary>
        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuPageItem;
            if (item != null && item.Handler != null)
            {
                item.Handler.Invoke();
                // Async handlers return at their first await, so this refresh runs before their
                // command finishes. Each handler refreshes again once its command completes.
                MenuItems.SelectedItem = null;
                UpdateMenuItems();
            }
        }

        // The input entries (linking, delinking) are shown while the input menu is expanded; the selection is cleared.
        private void UpdateMenuItems()
        {
            var expanded = _viewModel?.IsInputMenuExpanded == true;
            MenuItems.ItemsSource = _menuItems.Where(i => !i.Indented || expanded).ToList();
            MenuItems.SelectedItem = null;
        }

        /// <summary>
        /// Refreshing on each appearance re-reads the expanded state and drops any leftover
        /// selection.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateMenuItems();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        /// <summary>
        /// The refresh after the input command reads IsInputMenuExpanded to show or hide the
        /// indented linking and delinking entries.
        /// </summary>
        private async void ToggleInputMenu()
        {

            await _viewModel.InputCommand.Execute();

            UpdateMenuItems();
        }

        /// <summary>
        /// The active-view flag is set before the command runs, so whatever the command triggers
        /// already sees this view marked active.
        /// </summary>
        private async void NavigateToAboutPage()
        {
            _viewModel.IsAboutViewActive = true;
            await _viewModel.AboutCommand.Execute();

            UpdateMenuItems();
        }
        private async void NavigateToFindMyCowPage()
        {
            _viewModel.IsFindMyCowViewActive = true;
            await _viewModel.FindMyCowCommand.Execute();

            UpdateMenuItems();
        }
        private async void NavigateToDeviceListPage()
        {
            _viewModel.IsDeviceListViewActive = true;
            await _viewModel.DeviceListCommand.Execute();

            UpdateMenuItems();
        }
        private async void NavigateToSettingsPage()
        {
            _viewModel.IsSettingsViewActive = true;
            await _viewModel.SettingsCommand.Execute();

            UpdateMenuItems();
        }
        private async void NavigateToGroupNutritionListPage()
        {
            _viewModel.IsGroupNutritionListViewActive = true;
            await _viewModel.GroupNutritionListCommand.Execute();

            UpdateMenuItems();
        }
        private async void NavigateToDelinkingPage()
        {
            _viewModel.IsDelinkingViewActive = true;
            await _viewModel.DelinkingCommand.Execute();

            UpdateMenuItems();
        }

        private async void NavigateToLinkingPage()
        {
            _viewModel.IsLinkingViewActive = true;
            await _viewModel.LinkingCommand.Execute();

            UpdateMenuItems();
        }

        /// <summary>
        /// Unlike the other navigation handlers, this one sets no active-view flag before running
        /// its command.
        /// </summary>
        private async void NavigateToBehavioursAroundEvent()
        {
            await _viewModel.BehaviourAroundEventCommand.Execute();

            UpdateMenuItems();
        }
        private async void SwitchCompany()
        {
            await _viewModel.SwitchCompanyCommand.Execute();
            UpdateMenuItems();
        }

        /// <summary>
        /// Logs out only after the user answers Yes. The command is started with Subscribe rather
        /// than awaited, so the menu list is not refreshed afterwards.
        /// </summary>
        private async void Logout()
        {
            var logout = await DisplayAlert(Strings.Alert_Logout_Title, Strings.Alert_Logout_Description, Strings.Word_Yes, Strings.Word_No);
            if (logout)
            {
                _viewModel.LogoutCommand.Execute().Subscribe();
            }
        }
        #endregion

		#region MenuItem Class

		/// <summary>
		/// One menu row. Handler runs on selection, and Indented marks an entry that is shown only
		/// while the input menu is expanded.
		/// </summary>
		public class MenuPageItem
		{
			public string Title { set; get; }

			public string Icon { set; get; }

			public Action Handler { set; get; }

			public bool Indented { set; get; }
		}
		#endregion
    }
}
