/*
 * End-to-end tests that drive the whole app through an AppHost: each test starts its own host,
 * signs in, picks a company by tapping its row on the selection page, then checks the home page,
 * the menu, the company's rights as the server reports them, switching company, logging out,
 * failing event handlers and the About page. Every read or change of a page goes through
 * host.OnMain, and every effect that shows up later is polled for with host.WaitUntil or
 * host.WaitForPage. The helpers build on one another: Tap finds a menu row by its title through
 * Entries, and Choose finds a company row by its name in the filtered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using Akavache;
using BradaRio.Enums;
using BradaRio.Services;
using BradaRio.Views;
using UIKit;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these need because they
    /// share static state such as Application.Current, UIApplication.SharedApplication,
    /// BlobCache.Secure and Page.PendingDialogs.
    /// </summary>
    [Collection("App")]
    public class CompanyAndMenuTests
    {
        // Taps the company's row on the selection page and waits for the home page.
        static MasterDetailHomePage Choose(AppHost host, CompanySelectionPage page, string name)
        {
            var list = host.OnMain(() => page.FindByName<ListView>("CompanyList"));
            // The row index comes from FilteredCompanies, so whatever search text is set decides
            // which rows exist; a name that is filtered out gives FindIndex -1.
            host.OnMain(() => list.NotifyRowTapped(page.ViewModel.FilteredCompanies.ToList().FindIndex(c => c.Name == name)));
            host.WaitUntil(() => Application.Current.MainPage is MasterDetailHomePage, "the home page");
            return host.OnMain(() => (MasterDetailHomePage)Application.Current.MainPage);
        }

        static ListView Menu(AppHost host, MasterDetailHomePage home) => host.OnMain(() => home.Master.FindByName<ListView>("MenuItems"));

        /// <summary>
        /// The titles come back in the list's own order, so tests can compare the whole menu, and
        /// Tap can turn a title into a row index.
        /// </summary>
        static string[] Entries(AppHost host, ListView menu) => host.OnMain(() => menu.ItemsSource.Cast<MenuPage.MenuPageItem>().Select(i => i.Title).ToArray());

        static void Tap(AppHost host, ListView menu, string title) =>
            host.OnMain(() => menu.NotifyRowTapped(Array.IndexOf(Entries(host, menu), title)));

        /// <summary>
        /// Wait blocks until the cache's observable finishes and returns the key list it produced.
        /// </summary>
        static string[] SecureKeys() => BlobCache.Secure.GetAllKeys().Wait().ToArray();

        [Fact]
        public void ChoosingACompanyOpensTheHomePageAndIsKept()
        {
            using var host = new AppHost();
            var page = host.SignIn();
            // The lower-case query still finds Farm Two and leaves Hoeve De Linde out.
            host.OnMain(() => page.FindByName<SearchBar>("SearchEntry").Text = "two");
            Assert.Equal(new[] { "Farm Two" }, host.OnMain(() => page.ViewModel.FilteredCompanies.Select(c => c.Name).ToArray()));
            // The search must be cleared before Choose, or Hoeve De Linde would be missing from
            // FilteredCompanies and no row would be found.
            host.OnMain(() => page.FindByName<SearchBar>("SearchEntry").Text = "");
            var home = Choose(host, page, "Hoeve De Linde");
            Assert.IsType<MenuPage>(host.OnMain(() => home.Master));
            Assert.IsType<ModuleCollectionCarouselPage>(host.OnMain(() => ((NavigationPage)home.Detail).RootPage));
            // The chosen company is persisted under SelectedCompany in the secure cache, which is
            // what lets the restart below land on the home page again with C1 as the current
            // company.
            Assert.Contains("SelectedCompany", SecureKeys());
            host.Restart();
            host.WaitUntil(() => Application.Current.MainPage is MasterDetailHomePage, "the home page after a restart");
            Assert.Equal("C1", host.Service<IAuthenticationService>().CurrentCompany.Identifier);
        }

        [Fact]
        public void PermissionsModulesAndPaymentFollowTheServer()
        {
            using var host = new AppHost();
            Choose(host, host.SignIn(), "Farm Two");
            var authorization = host.Service<IAuthorizationService>();
            // The company's security arrives after the home page opens, so the test waits for a
            // module C2 has before asserting what it lacks; asserting earlier could pass only
            // because nothing had loaded yet.
            host.WaitUntil(() => authorization.HasModule(Modules.Gezondheid), "C2's security");
            Assert.False(authorization.HasModule(Modules.Voeding));
            Assert.False(authorization.HasPermission(Permissions.Koppelen));
            Assert.False(authorization.IsLoggedInCompanyAdmin || authorization.IsLoggedInShepherd);
            // With none of the feature modules, C2's menu holds only the four general entries.
            Assert.Equal(new[] { "Settings", "About", "Switch company", "Log out" }, Entries(host, Menu(host, (MasterDetailHomePage)host.OnMain(() => Application.Current.MainPage))));

            // UpdateSecurity re-reads the company's security from the server; IsPaid is checked
            // before and after the server's paid flag is changed.
            authorization.UpdateSecurity(null).Wait();
            Assert.False(authorization.IsPaid);
            using var http = new HttpClient { BaseAddress = new Uri(host.ApiUrl) };
            // A password-grant token request yields the access token that the test endpoint needs
            // as a Bearer header before it accepts the paid flag for C2.
            var token = http.PostAsync("/token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "farmer", ["password"] = "secret" })).Result;
            var accessToken = Newtonsoft.Json.Linq.JObject.Parse(token.Content.ReadAsStringAsync().Result)["access_token"].ToString();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
            Assert.True(http.PostAsync("/test/paid/C2?paid=true", null).Result.IsSuccessStatusCode);
            authorization.UpdateSecurity(null).Wait();
            Assert.True(authorization.IsPaid);
        }

        [Fact]
        public void EveryMenuEntryOpensItsTarget()
        {
            using var host = new AppHost();
            var home = Choose(host, host.SignIn(), "Hoeve De Linde");
            var menu = Menu(host, home);
            // Hoeve De Linde has every module, so all nine entries show, with the feature entries
            // ahead of the general ones.
            Assert.Equal(new[] { "Find my cow", "Devices", "Input", "Group nutrition", "Behaviour around event", "Settings", "About", "Switch company", "Log out" }, Entries(host, menu));
            Tap(host, menu, "Input");
            // Tapping Input adds its Linking and Delinking entries to the menu later, so the loop
            // below waits for them before it taps either one.
            host.WaitUntil(() => Entries(host, menu).Contains("Linking") && Entries(host, menu).Contains("Delinking"), "the input entries");
            var targets = new (string Title, Type Page)[]
            {
                ("About", typeof(AboutPage)), ("Devices", typeof(DeviceListPage)), ("Settings", typeof(SettingsPage)),
                ("Group nutrition", typeof(GroupNutritionListPage)), ("Linking", typeof(LinkingSelectCowPage)),
                ("Delinking", typeof(DelinkingSelectCowPage)), ("Behaviour around event", typeof(BehaviourAroundEventChartCollectionPage)),
            };
            // After each target the detail stack is popped back to the carousel and the test waits
            // for it, so every tap starts from the home page and targets do not pile up on one
            // another.
            foreach (var (title, type) in targets)
            {
                Tap(host, menu, title);
                host.WaitUntil(() => type.IsInstanceOfType(host.CurrentPage), title);
                host.OnMain(() => home.Detail.Navigation.PopToRootAsync());
                host.WaitUntil(() => host.CurrentPage is ModuleCollectionCarouselPage, "back home from " + title);
            }
            Tap(host, menu, "Find my cow");
            // Find my cow opens no Forms page: it is a native controller presented on the key
            // window's root controller, recognised by its Title.
            host.WaitUntil(() => UIApplication.SharedApplication.KeyWindow.RootViewController?.PresentedViewController?.Title == "Find my cow", "the find-my-cow screen");
        }

        [Fact]
        public void SwitchingCompanyAndLoggingOutLandWhereTheyShould()
        {
            // PendingDialogs is static and shared with the other tests, so it is emptied first,
            // letting Alert's count of exactly one stand for this test's own question.
            lock (Page.PendingDialogs) Page.PendingDialogs.Clear();
            using var host = new AppHost();
            var home = Choose(host, host.SignIn(), "Hoeve De Linde");
            Tap(host, Menu(host, home), "Switch company");
            var page = host.WaitForPage<CompanySelectionPage>();
            Assert.False(host.Service<IAuthenticationService>().IsCompanySelected);
            host.WaitUntil(() => page.ViewModel.FilteredCompanies.Count == 2, "the companies again");
            home = Choose(host, page, "Farm Two");
            host.WaitUntil(() => host.Service<IAuthorizationService>().HasModule(Modules.Gezondheid) && !host.Service<IAuthorizationService>().HasModule(Modules.Voeding), "C2's modules");

            // The second call can only pass if answering the first dialog removed it from
            // PendingDialogs, since the wait asks for a count of exactly one.
            AlertArguments Alert()
            {
                host.WaitUntil(() => { lock (Page.PendingDialogs) return Page.PendingDialogs.Count == 1; }, "the log-out question");
                lock (Page.PendingDialogs) return (AlertArguments)Page.PendingDialogs[0];
            }
            var menu = Menu(host, home);
            Tap(host, menu, "Log out");
            // Answering no to the log-out question leaves the session as it was.
            Alert().SetResult(false);
            Assert.True(host.Service<IAuthenticationService>().IsLoggedIn);
            Tap(host, menu, "Log out");
            Alert().SetResult(true);
            host.WaitForPage<LoginPage>();
            var auth = host.Service<IAuthenticationService>();
            Assert.False(auth.IsLoggedIn || auth.IsCompanySelected);
            // Logging out removes the access token from the secure cache, so the restart below has
            // no session to restore and lands on the login page again.
            Assert.DoesNotContain("AccessToken", SecureKeys());
            host.Restart();
            host.WaitForPage<LoginPage>();
        }

        [Fact]
        public void AFailingHandlerCancelsOnlyItsOwnStep()
        {
            using var host = new AppHost();
            Choose(host, host.SignIn(), "Hoeve De Linde");
            var auth = (AuthenticationService)host.Service<IAuthenticationService>();
            var company = auth.CurrentCompany;
            var failed = false;
            // The handler records that it ran before it throws, so the reconnect case below can
            // prove it was called at all.
            EventHandler<WaitUntilTasksEventArgs> fail = (s, e) => { failed = true; throw new InvalidOperationException("handler failed"); };
            var deselected = 0;
            auth.OnDeselectedCompany += (s, e) => deselected++;

            // A forced switch whose handler fails leaves nothing that cancels the next step.
            auth.OnDeselectingCompany += fail;
            // force skips past the failing handler; selecting the same company again must still
            // work afterwards.
            auth.DeselectCompany(force: true).Wait();
            auth.OnDeselectingCompany -= fail;
            auth.SelectCompany(company).Wait();
            Assert.True(auth.IsCompanySelected);

            // A switch whose selection step fails is cancelled, not reported as done.
            auth.OnSelectingCompany += fail;
            auth.DeselectCompany().Wait();
            auth.OnSelectingCompany -= fail;
            Assert.True(auth.IsCompanySelected);
            // The count of 1 comes only from the forced switch above; the cancelled switch raised
            // no OnDeselectedCompany.
            Assert.Equal(1, deselected);

            // A sync handler failing on reconnecting does not cancel the next switch.
            failed = false;
            host.Service<IBackgroundSyncService>().OnTriggered += fail;
            // Going offline and back online raises the sync service's OnTriggered, whose handler
            // fails; failed being true shows it ran, and the switch after it must still go
            // through.
            Plugin.Connectivity.CrossConnectivity.Host.IsConnected = false;
            Plugin.Connectivity.CrossConnectivity.Host.IsConnected = true;
            host.Service<IBackgroundSyncService>().OnTriggered -= fail;
            Assert.True(failed);
            auth.DeselectCompany().Wait();
            Assert.False(auth.IsCompanySelected);
        }

        [Fact]
        public void AFailedLogoutIsShownAndEndsLoading()
        {
            using var host = new AppHost();
            var page = host.SignIn();
            // Logging out with a handler that throws must still end loading and show the
            // exception's message as an error dialog.
            host.Service<IAuthenticationService>().OnLoggedOut += (s, e) => throw new InvalidOperationException("logout failed");
            page.ViewModel.LogoutCommand.Execute().Wait();
            Assert.False(page.ViewModel.IsLoading);
            Assert.Contains(Acr.UserDialogs.UserDialogs.Shown, d => d.Kind == "Error" && d.Message == "logout failed");
        }

        [Fact]
        public void TheAboutPageShowsTheSessionAndOpensTheIcons8Link()
        {
            using var host = new AppHost();
            var menu = Menu(host, Choose(host, host.SignIn(), "Hoeve De Linde"));
            Tap(host, menu, "About");
            var about = host.WaitForPage<AboutPage>();
            string Label(string name) => host.OnMain(() => about.FindByName<Label>(name).Text);
            Assert.Equal("farmer", Label("LabelHeader"));
            Assert.Equal("Hoeve De Linde", Label("LabelCompany"));
            Assert.StartsWith("Version ", Label("LabelVersion"));
            // Hoeve De Linde has nutrition and fertility enabled, so the nutrition label is
            // visible.
            Assert.True(host.OnMain(() => about.ViewModel.IsNutritionEnabled && about.ViewModel.IsFertilityEnabled && about.FindByName<Label>("LabelNutrition").IsVisible));
            host.OnMain(() => about.FindByName<Button>("Icons8Button").SendClicked());
            // Opening a link only records it in OpenedUrls, so the test polls that list for the
            // icons8 address instead of checking for a browser.
            host.WaitUntil(() => UIApplication.SharedApplication.OpenedUrls.Any(u => u.AbsoluteString == "https://icons8.com"), "the icons8 link");
        }
    }
}
