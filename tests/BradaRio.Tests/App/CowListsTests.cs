/*
 * These tests check the home carousel of animal lists. Home starts every host-based test with the
 * full herd of nine loaded, and PageOf and List find a list page or its view model by the view
 * model's type. Numbers and Sorted read the shown animal numbers; Sorted ignores list order so
 * that filters can be compared as sets. Several tests dispose the host, restart it and expect the
 * same lists from the data stored in the first run. Two tests instead build a view model or an
 * AnimalModel directly.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these hosts never overlap with
    /// those of the other "App" classes.
    /// </summary>
    [Collection("App")]
    public class CowListsTests
    {
        // Signs in as farmer, chooses C1 and waits for the home page's carousel with its lists loaded.
        static (AppHost Host, ModuleCollectionCarouselPage Page) Home()
        {
            var host = new AppHost();
            host.ChooseCompany(host.SignIn());
            var page = host.WaitForPage<ModuleCollectionCarouselPage>();
            // Nine animals in the all-animals list are treated as proof that the herd has loaded.
            host.WaitUntil(() => List<AnimalListViewModel>(page).AnimalsList?.Count == 9, "the herd");
            return (host, page);
        }

        /// <summary>
        /// First throws if no list page has a view model of type T.
        /// </summary>
        static AnimalSearchListPage PageOf<T>(ModuleCollectionCarouselPage page) => page.Children.OfType<AnimalSearchListPage>().First(p => p.ViewModel is T);

        /// <summary>
        /// The cast goes through object because the compiler cannot prove that the view model
        /// converts to the open type T.
        /// </summary>
        static T List<T>(ModuleCollectionCarouselPage page) => (T)(object)PageOf<T>(page).ViewModel;

        /// <summary>
        /// A missing AnimalNr becomes 0 rather than dropping the row.
        /// </summary>
        static int[] Numbers(AppHost host, BaseAnimalListViewModel list) => host.OnMain(() => list.AnimalsList.Select(a => a.AnimalNr ?? 0).ToArray());

        static int[] Sorted(AppHost host, BaseAnimalListViewModel list) => Numbers(host, list).OrderBy(n => n).ToArray();

        [Fact]
        public void TheHerdIsStoredAndPullToRefreshReloadsIt()
        {
            var (host, page) = Home();
            using var _ = host;
            // The nine animals are expected as rows of kind 'animal' in the local database.
            Assert.Equal(9, BradaRio.Database.Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM records WHERE Kind = 'animal'"));
            var notLinked = List<NotLinkedCowListViewModel>(page);
            host.WaitUntil(() => Sorted(host, notLinked).SequenceEqual(new[] { 107, 108 }), "the unlinked cows");
            // Delinking is done through the API service, and only the pull-to-refresh below should
            // bring cow 101 into the unlinked list.
            host.Service<IBradaRioApiServiceFactory>().GetInstance().Result.DelinkCow(1).Wait();
            var view = PageOf<NotLinkedCowListViewModel>(page).AnimalsList;
            host.OnMain(() => view.BeginRefresh());
            // The wait also requires IsRefreshing to be false, so the refresh has finished and not
            // only reloaded the list.
            host.WaitUntil(() => Sorted(host, notLinked).SequenceEqual(new[] { 101, 107, 108 }) && !view.IsRefreshing, "cow 101 unlinked after the refresh");
        }

        [Fact]
        public void WithoutTheServerTheStoredHerdIsShown()
        {
            var (host, _) = Home();
            host.Dispose();
            host.Restart();
            var page = host.WaitForPage<ModuleCollectionCarouselPage>();
            host.WaitUntil(() => List<AnimalListViewModel>(page).AnimalsList?.Count == 9, "the stored herd");
            // The heat alerts, 101 and 103, are the same as in
            // AlertListsShowTheSelectedGroupsHeatAndHealthAlerts, here read from the stored data.
            host.WaitUntil(() => Sorted(host, List<HeatAlertListViewModel>(page)).SequenceEqual(new[] { 101, 103 }), "the stored alerts");
        }

        [Fact]
        public void WithoutTheServerTappingACowOpensIt()
        {
            var (host, _) = Home();
            host.Dispose();
            host.Restart();
            var page = host.WaitForPage<ModuleCollectionCarouselPage>();
            var view = PageOf<AnimalListViewModel>(page);
            // Counts rendered cells rather than view model items, so the row tapped below exists.
            host.WaitUntil(() => view.AnimalsList.TemplatedItems.Count == 9, "the stored herd");
            // The selected item is read after the tap, and the details page must show that same
            // instance.
            var tapped = host.OnMain(() => { page.CurrentPage = view; view.AnimalsList.NotifyRowTapped(0); return view.AnimalsList.SelectedItem; });
            var details = host.WaitForPage<CowDetailsCollectionPage>();
            Assert.Same(tapped, host.OnMain(() => details.ViewModel.CurrentAnimal));
        }

        [Fact]
        public void WithoutTheServerTheFreshListFollowsTheStoredFarmParameters()
        {
            var (host, _) = Home();
            host.Dispose();
            // A restarted app has not read the farm parameters yet.
            Configurator.FreshCowsDilDefault = null;
            // The minimum and maximum days in milk are zeroed too, so the fresh list can only
            // follow the parameters stored in the first run.
            Configurator.FreshCowsMinDaysInMilk = Configurator.FreshCowsMaxDaysInMilk = 0;
            host.Restart();
            var page = host.WaitForPage<ModuleCollectionCarouselPage>();
            // These are the same fresh cows, 103 and 109, that
            // EachCategoryListShowsTheCowsItsRuleSelects expects with the server running.
            host.WaitUntil(() => Sorted(host, List<FreshCowListViewModel>(page)).SequenceEqual(new[] { 103, 109 }), "the fresh cows");
        }

        [Fact]
        public void NotSyncedShowsTheCowsTheDataMarksAsNotBeingSyncedAlsoWithoutTheServer()
        {
            var (host, page) = Home();
            var notSynced = new[] { 104, 105, 106, 107, 108, 109 };
            // Six of the nine cows are expected in the not-synced list before the restart and the
            // same six after it.
            host.WaitUntil(() => Sorted(host, List<NonSyncCowListViewModel>(page)).SequenceEqual(notSynced), "the cows not being synced");
            host.Dispose();
            host.Restart();
            page = host.WaitForPage<ModuleCollectionCarouselPage>();
            host.WaitUntil(() => Sorted(host, List<NonSyncCowListViewModel>(page)).SequenceEqual(notSynced), "the stored cows not being synced");
        }

        [Fact]
        public void WithoutTheServerTheGroupSearchUsesTheStoredGroups()
        {
            var (host, _) = Home();
            host.Dispose();
            host.Restart();
            var page = host.WaitForPage<ModuleCollectionCarouselPage>();
            var view = PageOf<AnimalListViewModel>(page);
            var all = (AnimalListViewModel)view.ViewModel;
            host.WaitUntil(() => all.Count == 9, "the stored herd");
            // The group search text "Dry" should narrow the list to 104 and 105, the same cows as
            // the dry category list.
            host.OnMain(() => view.SearchBar_Group.Text = "Dry");
            host.WaitUntil(() => Sorted(host, all).SequenceEqual(new[] { 104, 105 }), "the stored dry group");
        }

        [Fact]
        public void TheCarouselOrdersRemembersAndFollowsTheSearchGoal()
        {
            var (host, page) = Home();
            using var _ = host;
            // Twelve pages make up the carousel.
            Assert.Equal(12, host.OnMain(() => page.Children.Count));
            var all = List<AnimalListViewModel>(page);
            var view = PageOf<AnimalListViewModel>(page);
            // The picker index is set from the OrderColumn value, so the picker items are expected
            // in the enum's order.
            host.OnMain(() => view.OrderPicker.SelectedIndex = (int)OrderColumn.AnimalNr);
            // Enumerable.Range(101, 9) is 101 through 109 in ascending order.
            host.WaitUntil(() => Numbers(host, all).SequenceEqual(Enumerable.Range(101, 9)), "animal-number order");
            host.OnMain(() => view.OrderPicker.SelectedIndex = (int)OrderColumn.Intensity);
            // Checks both that the order left number order and that each intensity is at least the
            // next one's.
            host.WaitUntil(() => !Numbers(host, all).SequenceEqual(Enumerable.Range(101, 9)) && all.AnimalsList.Zip(all.AnimalsList.Skip(1)).All(p => p.First.Intensity >= p.Second.Intensity), "intensity order");
            // The sort-by-animal button alone has to bring the list back to number order.
            host.OnMain(() => view.SortByAnimalButton.SendClicked());
            host.WaitUntil(() => Numbers(host, all).SequenceEqual(Enumerable.Range(101, 9)), "the list sorted by animal number");
            host.OnMain(() => page.CurrentPage = page.Children[3]);
            // The carousel title is "BR - " followed by the current child's title.
            host.OnMain(() => Assert.Equal("BR - " + page.Children[3].Title, page.Title));
            // Moving to page 3 should store that position in the user-account ApplicationSettings.
            host.WaitUntil(() => Akavache.BlobCache.UserAccount.GetLatestObject<ApplicationSettings>().AnimalModuleCarouselPosition == 3, "the position remembered");
            // The search goal is sent through the app's ForceCurrentPage command, and the result
            // is subscribed like the other commands in these tests.
            host.OnMain(() => ((BradaRio.App)Application.Current).ForceCurrentPage.Execute(Goals.SwitchToSearch).Subscribe());
            host.WaitUntil(() => (page.CurrentPage as AnimalSearchListPage)?.ViewModel is AnimalListViewModel, "the search page");
        }

        [Fact]
        public void AlertListsShowTheSelectedGroupsHeatAndHealthAlerts()
        {
            var (host, page) = Home();
            using var _ = host;
            var heat = List<HeatAlertListViewModel>(page);
            var health = List<HealthAlertListViewModel>(page);
            // Before any group is chosen, the heat list holds 101 and 103 and the health list
            // holds 102 and 109.
            host.WaitUntil(() => Sorted(host, heat).SequenceEqual(new[] { 101, 103 }) && Sorted(host, health).SequenceEqual(new[] { 102, 109 }), "the alerts");
            var groups = host.Service<IBradaRioApiServiceFactory>().GetInstance().Result.GetGroups().Result;
            // With "High yield" selected, the heat alerts stay the same, and of the health alerts
            // only 102 remains.
            host.OnMain(() => page.ViewModel.SelectedGroup = groups.First(g => g.Name == "High yield"));
            host.WaitUntil(() => Sorted(host, heat).SequenceEqual(new[] { 101, 103 }) && Sorted(host, health).SequenceEqual(new[] { 102 }), "the group's alerts");
        }

        [Fact]
        public void TheCarouselsReloadChangesItsListOnTheMainThread()
        {
            var (host, page) = Home();
            using var _ = host;
            // A concurrent queue records the thread of every CollectionChanged event without
            // racing the thread that raises it.
            var threads = new System.Collections.Concurrent.ConcurrentQueue<System.Threading.Thread>();
            var (main, carousel) = host.OnMain(() =>
            {
                // A separate carousel view model is built and started on the main thread, and that
                // thread is captured for comparison.
                var vm = new ModuleCollectionCarouselViewModel();
                vm.AllAnimalsReactiveOrderedList.CollectionChanged += (s, e) => threads.Enqueue(System.Threading.Thread.CurrentThread);
                vm.InitializeCommand.Execute().Subscribe();
                return (System.Threading.Thread.CurrentThread, vm);
            });
            host.WaitUntil(() => carousel.AllAnimalsReactiveOrderedList.Count == 9, "the carousel's herd");
            // Every change to the ordered list must arrive on the captured main thread; the wait
            // above ensures changes took place.
            Assert.All(threads, t => Assert.Same(main, t));
            // The extra view model is disposed on the main thread so it stops loading after the
            // test.
            host.OnMain(carousel.Dispose);
        }

        [Fact]
        public void AnAnimalKeepsEachOfItsAlertsAndOnlyTheStoredCopyMerges()
        {
            AlertModel Alert(int hour, AlertLevel heat, AlertLevel health) => new AlertModel { AnimalId = 5, AlertDateTime = new DateTime(2026, 12, 9, hour, 0, 0), HeatLevel = heat, HealthLevel = health };
            // Alerts at 8:00 (InHeat, Normal) and at 9:00 (Normal, Ill) twice; the two 9:00 alerts
            // are identical.
            var cow = new AnimalModel { IdAnimal = 5, Alerts = { Alert(8, AlertLevel.InHeat, AlertLevel.Normal), Alert(9, AlertLevel.Normal, AlertLevel.Ill), Alert(9, AlertLevel.Normal, AlertLevel.Ill) } };
            cow.MergeRedundantAlerts();
            // Two alerts remain, InHeat then Normal: the duplicate 9:00 alert merged into one, and
            // the 8:00 alert with its different time and levels stayed.
            Assert.Equal(new[] { AlertLevel.InHeat, AlertLevel.Normal }, cow.Alerts.Select(a => a.HeatLevel));
        }

        [Fact]
        public void EachCategoryListShowsTheCowsItsRuleSelects()
        {
            var (host, page) = Home();
            using var _ = host;
            // A local helper waits for each category list's sorted numbers and labels the wait
            // with the view model's type name.
            void Expect<T>(params int[] numbers) where T : BaseAnimalListViewModel =>
                host.WaitUntil(() => Sorted(host, List<T>(page)).SequenceEqual(numbers), typeof(T).Name);
            Expect<FreshCowListViewModel>(103, 109);
            Expect<DryCowListViewModel>(104, 105);
            Expect<CloseUpCowListViewModel>(105);
            Expect<YoungCowListViewModel>(106, 108);
            // The open young list holds the same two cows as the young list.
            Expect<OpenYoungCowListViewModel>(106, 108);
            Expect<MilkingCowListViewModel>(101, 102, 103, 107, 109);
            Expect<OpenCowListViewModel>(107);
            Expect<NotLinkedCowListViewModel>(107, 108);
        }

        [Fact]
        public void RowsShowTheChosenFieldsAndTheAlertIcon()
        {
            var (host, page) = Home();
            using var _ = host;
            var list = PageOf<HeatAlertListViewModel>(page).AnimalsList;
            host.WaitUntil(() => list.TemplatedItems.Count == 2, "the heat rows");
            // Finds the rendered row for cow 103 and its AnimalListItemView.
            var row = host.OnMain(() => (AnimalListItemView)((ViewCell)list.TemplatedItems.First(c => ((AnimalModel)c.BindingContext).AnimalNr == 103)).View);
            var item = host.OnMain(() => (AnimalListItemModel)row.BindingContext);
            string Text(Grid cell) => host.OnMain(() => cell.Children.OfType<Label>().Single().Text);
            // The four right-hand fields show fertility state, days in lactation, "1" and age, and
            // each cell must hold exactly one Label.
            Assert.Equal(item.FertilityState, Text(row.FirstFieldRight));
            Assert.Equal(item.Animal.DaysInLactation.ToString(), Text(row.SecondFieldRight));
            Assert.Equal("1", Text(row.ThirdFieldRight));
            Assert.Equal(item.Age, Text(row.FourthFieldRight));
            Assert.Equal(AlertType.Heat, host.OnMain(() => row.Alert.CurrentAlertType));
            // Tapping the alert icon opens a BaseBehaviourAroundEventChartPage.
            host.OnMain(() => row.Alert.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row.Alert));
            host.WaitForPage<BaseBehaviourAroundEventChartPage>();
            // The row's second context action should open the same cow's details on the activity
            // tab.
            host.OnMain(() => ((ViewCell)list.TemplatedItems.First(c => c.BindingContext == item.Animal)).ContextActions[1].Activate());
            host.WaitUntil(() => host.CurrentPage is CowDetailsCollectionPage p && p.ViewModel.CurrentAnimal == item.Animal
                && p.Children.IndexOf(p.CurrentPage) == (int)CurrentCollectionPage.ActivityChart, "the cow's activity tab");
        }

        [Fact]
        public void SearchByNumberAndGroupFilterNarrowTheList()
        {
            var (host, page) = Home();
            using var _ = host;
            var view = PageOf<AnimalListViewModel>(page);
            var all = (AnimalListViewModel)view.ViewModel;
            host.OnMain(() => view.SearchBar.Text = "107");
            host.WaitUntil(() => Sorted(host, all).SequenceEqual(new[] { 107 }), "cow 107 found");
            host.OnMain(() => view.SearchBar.Text = "999");
            // A number that matches no cow leaves both the view model and the rendered rows empty.
            host.WaitUntil(() => all.Count == 0 && view.AnimalsList.TemplatedItems.Count == 0, "nothing found");
            host.OnMain(() => view.SearchBar.Text = "");
            // Clearing the text brings back all nine cows.
            host.WaitUntil(() => all.Count == 9, "the whole herd again");
            host.OnMain(() => view.SearchBar_Group.Text = "Dry");
            host.WaitUntil(() => Sorted(host, all).SequenceEqual(new[] { 104, 105 }), "the dry group");
        }

        [Fact]
        public void TappingARowOpensTheCowsPage()
        {
            var (host, page) = Home();
            using var _ = host;
            var view = PageOf<AnimalListViewModel>(page);
            host.OnMain(() => page.CurrentPage = view);
            // The tapped row's selected item is the animal the details page must show.
            var tapped = host.OnMain(() => { view.AnimalsList.NotifyRowTapped(0); return (AnimalModel)view.AnimalsList.SelectedItem; });
            var details = host.WaitForPage<CowDetailsCollectionPage>();
            Assert.Same(tapped, host.OnMain(() => details.ViewModel.CurrentAnimal));
            // The details page is given the list's animals in the same order, which its Next and
            // Previous move through.
            Assert.Equal(host.OnMain(() => view.ViewModel.AnimalsList.ToList()), host.OnMain(() => details.ViewModel.List.ToList()));
            // Turns the current child's index into a CurrentCollectionPage value.
            CurrentCollectionPage Tab(CowDetailsCollectionPage p) => host.OnMain(() => (CurrentCollectionPage)p.Children.IndexOf(p.CurrentPage));
            // A row tap with nothing stored opens the details tab.
            Assert.Equal(CurrentCollectionPage.CowDetails, Tab(details));
            host.OnMain(() => view.ViewModel.NavigateToBehaviourChart.Execute(tapped).Subscribe());
            // The behaviour command opens a new details page on the behaviour tab for the same
            // list.
            host.WaitUntil(() => host.CurrentPage is CowDetailsCollectionPage p && p != details && Tab(p) == CurrentCollectionPage.BehaviourChart, "the behaviour tab");
        }
    }
}
