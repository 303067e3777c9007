/*
 * Tests the group nutrition and behaviour-around-event charts. Most tests sign in to company C1,
 * open a page through the menu or a list, and poll until the OxyPlot model shows the values the
 * API returns for the same period. Points and Expected reduce a plot and the API rows to one array
 * per line series, rounded to six decimals, so both sides compare exactly. Events and Overlay
 * collect annotation texts for checking. Other tests check that list items arrive on the main
 * thread, that stored data is used once the host is disposed, and how the chart model chooses an
 * axis, without a host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// Shares the App collection, so these tests run one at a time with the other app test classes.
    /// </summary>
    [Collection("App")]
    public class GroupNutritionTests
    {
        // Signs in as farmer and chooses company C1, as the user does.
        static AppHost SignInC1()
        {
            var host = new AppHost();
            host.ChooseCompany(host.SignIn());
            return host;
        }

        /// <summary>
        /// After company choice the main page's BindingContext is the home view model; the cast
        /// fails if another page is main.
        /// </summary>
        static MasterDetailHomePageViewModel Home(AppHost host) => host.OnMain(() => (MasterDetailHomePageViewModel)Application.Current.MainPage.BindingContext);

        static IIBradaRioService Api(AppHost host) => host.Service<IBradaRioApiServiceFactory>().GetInstance().Result;

        // The menu's entry opens the list; a tap on the group's row opens its charts.
        static NutritionChartCollectionPage OpenGroup(AppHost host, string name)
        {
            var menu = Home(host).Menu;
            host.OnMain(() => menu.GroupNutritionListCommand.Execute().Subscribe(_ => { }, _ => { }));
            var list = host.WaitForPage<GroupNutritionListPage>();
            // Waits until both groups are loaded, then checks their names in order.
            host.WaitUntil(() => list.ViewModel.NutritionGroups?.Count == 2, "the nutrition groups");
            Assert.Equal(new[] { "High yield", "Low yield" }, host.OnMain(() => list.ViewModel.NutritionGroups.Select(g => g.Name).ToArray()));
            // The row index is looked up by name because the list order decides which row to tap;
            // a name that isn't present gives -1.
            host.OnMain(() => ((ListView)list.Content).NotifyRowTapped(list.ViewModel.NutritionGroups.ToList().FindIndex(g => g.Name == name)));
            return host.WaitForPage<NutritionChartCollectionPage>();
        }

        /// <summary>
        /// Returns null when the tab is not a ContentPage holding a PlotView, or the view has no
        /// model yet, so the waits below keep polling.
        /// </summary>
        static PlotModel Plot(AppHost host, Page tab) => host.OnMain(() => ((tab as ContentPage)?.Content as PlotView)?.Model);

        /// <summary>
        /// One array of Y values per line series, rounded to six decimals so tiny floating
        /// differences don't fail the comparison.
        /// </summary>
        static List<double[]> Points(PlotModel plot) => plot.Series.OfType<LineSeries>().Select(s => s.Points.Select(p => Math.Round(p.Y, 6)).ToArray()).ToList();

        /// <summary>
        /// Builds the series in plot order: the five behaviour values divided by 60 (Ruminating 480
        /// gives 8), then FeedFactor only when feed is true, so the hour chart expects five series
        /// and the day chart six.
        /// </summary>
        static List<double[]> Expected(IEnumerable<GroupOverview> rows, bool feed) =>
            new Func<GroupOverview, double>[] { o => o.Ruminating / 60, o => o.Eating / 60, o => o.NotActive / 60, o => o.Active / 60, o => o.HighActive / 60, o => o.FeedFactor }
                .Take(feed ? 6 : 5).Select(f => rows.Select(o => Math.Round(f(o), 6)).ToArray()).ToList();

        /// <summary>
        /// Event markers are line annotations; their texts are joined with "|" so one Contains
        /// check finds any of them.
        /// </summary>
        static string Events(PlotModel plot) => string.Join("|", plot.Annotations.OfType<LineAnnotation>().Select(a => a.Text));

        /// <summary>
        /// The "No data" notice is a rectangle annotation, read the same way.
        /// </summary>
        static string Overlay(PlotModel plot) => string.Join("|", plot.Annotations.OfType<RectangleAnnotation>().Select(a => a.Text));

        [Theory]
        [InlineData("High yield", "Ration change")]
        [InlineData("Low yield", null)]
        public void AGroupShowsItsDayAndHourChartsWithItsEvents(string name, string ownEvent)
        {
            using var host = SignInC1();
            var page = OpenGroup(host, name);
            var group = host.OnMain(() => page.Group);
            Assert.Equal(name, group.Name);
            var today = DateTime.Today;
            // Fetches the periods the charts must match: by day from 14 days ago to tomorrow, and
            // by hour from six days ago to tomorrow, each with its own date format.
            var day = Api(host).GetNutritionByDay(group.Id, today.AddDays(-14).ToString("yyyy-MM-dd"), today.AddDays(1).ToString("yyyy-MM-dd")).Result.Overview;
            var hour = Api(host).GetNutritionByHour(group.Id, RxPatterns.ApiDate(today.AddDays(-6)), RxPatterns.ApiDate(today.AddDays(1))).Result.Overview;
            // Only the group with its own event has day data; for Low yield the day overview is
            // empty, so its day chart must show "No data".
            Assert.Equal(ownEvent == null, day.Count == 0);
            // Tab 0 is the day chart, with the feed factor series; tab 1 is the hour chart,
            // without it.
            foreach (var (tab, rows, feed) in new[] { (0, day, true), (1, hour, false) })
            {
                var child = host.OnMain(() => page.Children[tab]);
                // The chart is drawn again when the page's own load arrives: wait until it shows the whole answer.
                host.WaitUntil(() => Plot(host, child) is PlotModel plot && Events(plot).Contains("Hoof trimming") && Points(plot).Count == Expected(rows, feed).Count && Points(plot).Zip(Expected(rows, feed)).All(p => p.First.SequenceEqual(p.Second))
                    && Events(plot).Contains("Ration change") == (ownEvent != null) && Overlay(plot).Contains("No data") == (rows.Count == 0), $"the {name} chart {tab}");
            }
        }

        [Fact]
        public void TheGroupsReachTheListOnTheMainThread()
        {
            using var host = SignInC1();
            var threads = new System.Collections.Concurrent.ConcurrentQueue<System.Threading.Thread>();
            // The page is built on the main thread, and a handler records the thread of every
            // ItemsSource change; the main thread is captured in the same call for comparison.
            var (main, list) = host.OnMain(() =>
            {
                var page = new GroupNutritionListPage();
                ((ListView)page.Content).PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ListView.ItemsSource)) threads.Enqueue(System.Threading.Thread.CurrentThread); };
                return (System.Threading.Thread.CurrentThread, (ListView)page.Content);
            });
            host.WaitUntil(() => list.ItemsSource?.Cast<GroupModel>().Count() == 2, "the nutrition groups");
            // At least one change must be recorded, and every recorded change must have happened
            // on the main thread.
            Assert.NotEmpty(threads);
            Assert.All(threads, t => Assert.Same(main, t));
        }

        [Fact]
        public void WithoutTheServerTheDayFetchFailsAndTheHourChartShowsTheStoredNutrition()
        {
            using var host = SignInC1();
            var page = OpenGroup(host, "High yield");
            var group = host.OnMain(() => page.Group);
            var hour = host.OnMain(() => page.Children[1]);
            // Waits for the online hour chart: its view model has nutrition data and five series
            // with points.
            host.WaitUntil(() => ((NutritionByHourChartViewModel)hour.BindingContext).Nutrition != null && Points(Plot(host, hour)).Count(p => p.Length > 0) == 5, "the hour chart");
            var shown = Points(Plot(host, hour));
            // The calls below run with the host disposed: the day fetch must fail, and a new hour
            // page must show what the earlier load stored.
            host.Dispose();
            Exception error = null;
            // The error handler keeps the failure; the last wait checks that it arrived.
            host.OnMain(() => new NutritionByDayChartViewModel(group).GetGroupNutritionChartsData().Subscribe(_ => { }, e => error = e));
            var offline = host.OnMain(() => new NutritionByHourChartPage(group));
            // Stored data is marked by a LastSynchronisation that starts with the Offline
            // translation key in parentheses, and all five series must equal the points shown
            // online.
            host.WaitUntil(() => ((NutritionByHourChartViewModel)offline.BindingContext).Nutrition?.LastSynchronisation?.StartsWith($"({BradaRio.Translations.TranslationKeys.Offline} :") == true
                && Points(Plot(host, offline)).Zip(shown).Count(p => p.First.SequenceEqual(p.Second)) == 5, "the stored hour chart");
            host.WaitUntil(() => error != null, "the day fetch's failure");
        }

        [Fact]
        public void TheFeedFactorGetsItsOwnAxisOnlyWhenLarge()
        {
            // The chart model is tested alone, without a host or page.
            var chart = new NutritionByDayChartModel();
            LineSeries Feed() => chart.Model.Series.OfType<LineSeries>().Last();
            // Builds one day's overview with fixed behaviour values and the given feed factor.
            GroupOverview Row(int day, double feed) => new GroupOverview { Time = new DateTime(2026, 12, day), Ruminating = 480, Eating = 300, FeedFactor = feed };
            chart.SetNutritionData(new List<GroupOverview> { Row(8, 1.5), Row(9, 2) });
            // With feed factors 1.5 and 2, the feed series shares the Hours axis.
            Assert.Equal("Hours", Feed().YAxisKey);
            // Rows are present, so no "No data" notice is shown.
            Assert.DoesNotContain("No data", chart.AxisOverlayText);
            chart.SetNutritionData(new List<GroupOverview> { Row(8, 1.5), Row(9, 30) });
            // A factor of 30 moves the series onto its own FeedFactor axis, and both of its points
            // are kept.
            Assert.Equal("FeedFactor", Feed().YAxisKey);
            Assert.Equal(2, Feed().Points.Count);
        }

        /// <summary>
        /// Checks one event tab against the API for the last twelve months: the second line series
        /// must hold the ruminating value for each day after the event, and the HourOfDay axis
        /// maximum must be at least every behaviour value.
        /// </summary>
        static void AssertBehaviour(AppHost host, BehaviourAroundEventViewModel vm)
        {
            host.WaitUntil(() => vm.Behaviour != null, $"the {vm.EventName} chart");
            var now = DateTimeOffset.Now;
            var rows = Api(host).GetBehaviorAroundEvent(vm.EventName, RxPatterns.ApiDate(now.AddMonths(-12)), RxPatterns.ApiDate(now)).Result.BehaviorsAroundEvent;
            // The ruminating series is the second in the plot, hence ElementAt(1).
            var ruminating = host.OnMain(() => vm.ChartModel.PlotModel.Series.OfType<LineSeries>().ElementAt(1).Points.Select(p => (p.X, p.Y)).ToArray());
            Assert.Equal(rows.Select(r => ((double)r.DaysAfterEvent, r.Ruminating)).ToArray(), ruminating);
            var top = host.OnMain(() => vm.ChartModel.PlotModel.Axes.Single(a => a.Key == "HourOfDay").Maximum);
            // DefaultIfEmpty makes the maximum 0 for an event without rows, so an empty event
            // passes as long as the axis maximum is at least 0.
            Assert.True(rows.SelectMany(r => new[] { r.Ruminating, r.Eating, r.NotActive, r.Active, r.HighActive }).DefaultIfEmpty().Max() <= top, "every line under the top");
        }

        [Fact]
        public void BehaviourAroundEventOpensFromTheMenuAndFromTheCowList()
        {
            using var host = SignInC1();
            var home = Home(host);
            host.OnMain(() => home.Menu.BehaviourAroundEventCommand.Execute().Subscribe(_ => { }, _ => { }));
            var page = host.WaitForPage<BehaviourAroundEventChartCollectionPage>();
            var tabs = host.OnMain(() => page.Children.Select(c => (BehaviourAroundEventViewModel)c.BindingContext).ToList());
            // The tabs come in this order, one per event.
            Assert.Equal(new[] { "Calving", "DryOff", "Heat" }, tabs.Select(t => t.EventName));
            tabs.ForEach(vm => AssertBehaviour(host, vm));
            Assert.NotEmpty(tabs[0].Behaviour.BehaviorsAroundEvent);
            // Heat has no rows in this period, which covers the empty case of AssertBehaviour.
            Assert.Empty(tabs[2].Behaviour.BehaviorsAroundEvent);
            host.OnMain(() => page.CurrentPage = page.Children[2]);
            // Choosing the Heat tab must be remembered: a newly built collection page opens on
            // index 2.
            Assert.Equal(2, host.OnMain(() => { var again = new BehaviourAroundEventChartCollectionPage(); return again.Children.IndexOf(again.CurrentPage); }));

            host.OnMain(() =>
            {
                var list = new AnimalSearchListPage(new YoungCowListViewModel(home.Modules));
                // A cow list's Heat alert button opens that event's chart page directly, without
                // the tab collection.
                list.NavigateToChartCommand.Execute(new AlertButton { AlertType = AlertType.Heat }).Subscribe(_ => { }, _ => { });
            });
            var chart = host.WaitForPage<BaseBehaviourAroundEventChartPage>();
            var heat = host.OnMain(() => (BehaviourAroundEventViewModel)chart.BindingContext);
            Assert.Equal("Heat", heat.EventName);
            AssertBehaviour(host, heat);
            // The page shows the same PlotModel instance that the view model fills.
            Assert.Same(heat.ChartModel.PlotModel, host.OnMain(() => ((PlotView)chart.Content).Model));
        }
    }
}
