/*
 * Loads the companies the user can pick from, filters them by a search string, and selects a
 * company or logs out. The constructor starts the API fetch at once; LoadCompanies fills Companies
 * and runs FilterCompanies, which rebuilds FilteredCompanies from the current search query. The
 * fetch, selection and logout paths set IsLoading and IsEmptyList to drive the loading and empty
 * states.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using BradaRio.Translations;
    using Xamarin.Forms;
    using BradaRio.Models;
    using ReactiveUI.Legacy;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Splat;
    using BradaRio.Services;

    public class CompanySelectionListViewModel : ReactiveObject
    {
        private static CompanySelectionListViewModel _designInstance;

        public static CompanySelectionListViewModel DesignInstance
        {
            set => _designInstance = value;
        }

        #region Fields

        private readonly ReactiveList<CompanyModel> companies;
        private ReactiveList<CompanyModel> filteredCompanies;

        private ReactiveCommand<CompanyModel, Unit> companySelectionCommand;
        private ReactiveCommand<Unit, Unit> logoutCommand;

        private string searchCompanyQuery;
        private string title;

        private bool isEmptyList;
        private bool isLoading;

        #endregion

        #region Constructor

        public CompanySelectionListViewModel()
        {
            var authService = Splat.Locator.Current.GetService<IAuthenticationService>();
            var authorisationService = Splat.Locator.Current.GetService<IAuthorizationService>();
            var api = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();

            // Uses a new ConfigurationService when none is registered with Splat.
            Title = (Splat.Locator.Current.GetService<IConfigurationService>() ?? new ConfigurationService()).CompanyScreen.Title;

            // Sets IsLoading before the first await; LoadCompanies clears it after both success
            // and failure.
            async Task<CompaniesListModel> FetchCompanies()
            {
                IsLoading = true;

                var sharedApi = await Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();

                return await sharedApi.GetCompanies();
            }


            // Shared by LogoutCommand and a failed selection: it logs out, empties the blob cache
            // and clears FilteredCompanies. On failure it hides the spinner and shows the error in
            // a dialog, and it returns Unit either way, so exceptions from these steps do not
            // reach the calling command.
            async Task<Unit> logout(
                IAuthenticationService authServ,
                IAuthorizationService authorizationService,
                IBradaRioApiServiceFactory apiService)
            {
                try
                {
                    IsLoading = true;

                    await authServ.Logout();

                    var cache = Splat.Locator.Current.GetService<Akavache.IBlobCache>();

                    // InvalidateAll removes every entry in the registered cache, not only company
                    // data.
                    await cache.InvalidateAll();

                    IsLoading = false;
                    IsEmptyList = true;

                    FilteredCompanies.Clear();
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    Acr.UserDialogs.UserDialogs.Instance.ShowError(ex.Message);
                }

                return Unit.Default;
            }

            // If selecting the company throws, the user is logged out instead of the error
            // reaching ThrownExceptions.
            CompanySelectionCommand = ReactiveCommand.CreateFromTask<CompanyModel, Unit>(async company =>
            {
                try
                {
                    await authService.SelectCompany(company);
                }
                catch
                {
                    await logout(
                        Splat.Locator.Current.GetService<IAuthenticationService>(),
                        authorisationService,
                        api);
                }

                return Unit.Default;
            });

            LogoutCommand = ReactiveCommand.CreateFromTask(() => logout(authService, authorisationService, api));

            // Both lists must exist before the WhenAnyValue subscription, because it emits the
            // current query (null) immediately and FilterCompanies touches both lists.
            Companies = new ReactiveList<CompanyModel>();
            FilteredCompanies = new ReactiveList<CompanyModel>();

            this.WhenAnyValue(x => x.SearchCompanyQuery).Subscribe(_ => FilterCompanies());

            // A failed fetch is passed on as null, which LoadCompanies turns into the empty state.
            FetchCompanies()
                .ToObservable()
                .Subscribe(LoadCompanies, ex => LoadCompanies(null));
        }

        #endregion

        #region Bindable properties

        [Reactive]
        public string Title { set; get; }

        public ReactiveList<CompanyModel> Companies { get; }

        public ReactiveList<CompanyModel> FilteredCompanies { get; set; }

        public ReactiveCommand<CompanyModel, Unit> CompanySelectionCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; private set; }

        [Reactive]
        public string SearchCompanyQuery { set; get; }

        [Reactive]
        public bool IsEmptyList { set; get; }

        [Reactive]
        public bool IsLoading { set; get; }

        #endregion

        /// <summary>
        /// Only a non-empty page replaces Companies; a null, failed or empty result leaves the old
        /// entries in place and just sets IsEmptyList.
        /// </summary>
        void LoadCompanies(CompaniesListModel companiesPage)
        {
            IsLoading = false;

            if (companiesPage?.Companies?.Count > 0)
            {
                Companies.Clear();
                Companies.AddRange(companiesPage.Companies);
                FilterCompanies();

                IsEmptyList = false;
            }
            else
            {
                IsEmptyList = true;
            }
        }

        /// <summary>
        /// Keeps companies whose Name contains the trimmed query, ignoring case; a null name counts
        /// as empty, and a null or blank query keeps them all. For example, " farm " matches "Green
        /// Farm".
        /// </summary>
        void FilterCompanies()
        {
            var query = SearchCompanyQuery?.Trim();
            FilteredCompanies.Clear();
            FilteredCompanies.AddRange(Companies.Where(c => string.IsNullOrEmpty(query) || (c.Name ?? string.Empty).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }
}
