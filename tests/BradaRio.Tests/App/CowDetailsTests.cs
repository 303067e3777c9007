/*
 * These tests drive the cow details carousel end to end against an AppHost, and most of them reach
 * the page through Open. Every read or write of a Xamarin.Forms object goes through host.OnMain so
 * that it runs on the host's main thread. Results that load later are polled with WaitUntil, whose
 * text names what was awaited. Plot, Ys and Overlay work as a chain: Plot digs a tab's PlotModel
 * out of its content, and the other two read that model's line series and rectangle annotation
 * texts. Two tests skip the host and check a view model or JSON deserialization directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.CustomControls;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so this class's hosts never run at
    /// the same time as those of other "App" collection classes.
    /// </summary>
    [Collection("App")]
    public class CowDetailsTests
    {
        // Signs in as farmer, chooses C1 and opens the tapped cow's details on the given tab, as the list does.
        static (AppHost Host, CowDetailsCollectionPage Page) Open(int animalNr, CurrentCollectionPage tab)
        {
            var host = new AppHost();
            host.ChooseCompany(host.SignIn());
            // The herd is ordered by AnimalNr so that the page's list steps 101, 102 and so on,
            // which the Next and Previous test relies on; the .Result calls block on the API
            // tasks.
            var animals = host.Service<IBradaRioApiServiceFactory>().GetInstance().Result.GetAnimalModels().Result.OrderBy(a => a.AnimalNr).ToList();
            // The page is a Forms object, so it is built inside OnMain; First throws if no animal
            // has the requested number.
            var page = host.OnMain(() => new CowDetailsCollectionPage(new SecurityPageModel(), animals, animals.First(a => a.AnimalNr == animalNr), tab));
            return (host, page);
        }

        /// <summary>
        /// Two layouts are covered: a layout whose children hold a PlotView, or content that is
        /// itself the PlotView. Anything else gives null, which is why callers test "is PlotModel
        /// p" inside WaitUntil.
        /// </summary>
        static PlotModel Plot(AppHost host, Page tab) =>
            host.OnMain(() => (((tab as ContentPage)?.Content as Layout<View>)?.Children.OfType<PlotView>().FirstOrDefault() ?? (tab as ContentPage)?.Content as PlotView)?.Model);

        /// <summary>
        /// The index counts only LineSeries, in plot order, and ElementAt throws if the plot has
        /// fewer of them.
        /// </summary>
        static List<double> Ys(PlotModel plot, int series) => plot.Series.OfType<LineSeries>().ElementAt(series).Points.Select(p => p.Y).ToList();

        /// <summary>
        /// The rectangle annotation texts are joined, so a Contains check finds a text however many
        /// overlays the plot carries.
        /// </summary>
        static string Overlay(PlotModel plot) => string.Join("|", plot.Annotations.OfType<RectangleAnnotation>().Select(a => a.Text));

        [Fact]
        public void ThePagesNextAndPreviousMoveBetweenTheListsCowsOnTheSameTab()
        {
            var (host, page) = Open(101, CurrentCollectionPage.TemperatureChart);
            using var _ = host;
            // Six tabs; the other tests read index 1 as events, 2 as activity, 3 and 4 as
            // behaviour, and 5 as temperature.
            Assert.Equal(6, host.OnMain(() => page.Children.Count));
            // Only weak references are kept to the activity and temperature view models, so the
            // test itself does not keep them alive for the check at the end.
            var charts = host.OnMain(() => new[] { 2, 5 }.Select(i => new WeakReference(page.Children[i].BindingContext)).ToArray());
            Assert.True(host.OnMain(() => page.CurrentPage is TemperatureChartPage));
            var details = host.OnMain(() => (ListView)((ContentPage)page.Children[0]).Content);
            // The details tab is a ListView of key/value pairs; one of its values being "101"
            // shows that the cow's data arrived.
            host.WaitUntil(() => details.ItemsSource?.Cast<KeyValuePair<string, string>>().Any(kv => kv.Value == "101") == true, "cow 101's details");
            // Single throws unless exactly one toolbar item is titled "Next".
            host.OnMain(() => page.ToolbarItems.Single(t => t.Text == "Next").SendClicked());
            host.WaitUntil(() => page.ViewModel.CurrentAnimal.AnimalNr == 102 && page.CurrentPage is TemperatureChartPage && page.Title == "102", "cow 102 on the same tab");
            // The details ListView is read again after the move before waiting for 102's row.
            var next = host.OnMain(() => (ListView)((ContentPage)page.Children[0]).Content);
            host.WaitUntil(() => next.ItemsSource?.Cast<KeyValuePair<string, string>>().Any(kv => kv.Value == "102") == true, "cow 102's details");
            host.OnMain(() => page.ToolbarItems.Single(t => t.Text == "Previous").SendClicked());
            host.WaitUntil(() => page.ViewModel.CurrentAnimal.AnimalNr == 101 && page.CurrentPage is TemperatureChartPage && page.Title == "101", "cow 101 again");
            // The charts of the tabs shown first stop loading and go.
            host.WaitUntil(() => { GC.Collect(); GC.WaitForPendingFinalizers(); return charts.All(c => !c.IsAlive); }, "cow 101's first charts released");
        }

        [Fact]
        public void ARowTapOpensTheCowOnTheTabLastLookedAt()
        {
            using var host = new AppHost();
            host.ChooseCompany(host.SignIn());
            var home = host.WaitForPage<ModuleCollectionCarouselPage>();
            var view = host.OnMain(() => home.Children.OfType<AnimalSearchListPage>().First(p => p.ViewModel is AnimalListViewModel));
            host.WaitUntil(() => view.ViewModel.AnimalsList?.Count == 9, "the herd");
            // The list page is made current before the first row is tapped.
            host.OnMain(() => { home.CurrentPage = view; view.AnimalsList.NotifyRowTapped(0); });
            var first = host.WaitForPage<CowDetailsCollectionPage>();
            host.OnMain(() => first.CurrentPage = first.Children[(int) CurrentCollectionPage.TemperatureChart]);
            // Switching tabs is expected to store the tab index in the user-account cache's
            // ApplicationSettings.
            host.WaitUntil(() => Akavache.BlobCache.UserAccount.GetLatestObject<ApplicationSettings>().CowDetailsCarouselPosition == (int) CurrentCollectionPage.TemperatureChart, "the tab remembered");
            host.OnMain(() => first.Navigation.PopAsync());
            host.WaitForPage<ModuleCollectionCarouselPage>();
            host.OnMain(() => view.AnimalsList.NotifyRowTapped(1));
            // Passes only for a new page instance showing a different cow, opened on the tab
            // stored above rather than the first one.
            host.WaitUntil(() => host.CurrentPage is CowDetailsCollectionPage p && p != first && p.ViewModel.CurrentAnimal != first.ViewModel.CurrentAnimal && p.CurrentPage is TemperatureChartPage, "the other cow on the temperature tab");
        }

        [Fact]
        public void TheEventsTabShowsTheCowsEventsSinceCalving()
        {
            var (host, page) = Open(101, CurrentCollectionPage.CowEvents);
            using var _ = host;
            // Tab 1's content is cast directly to CowEventsView, so a different view there fails
            // the test at once.
            var view = host.OnMain(() => (CowEventsView)((ContentPage)page.Children[1]).Content);
            host.WaitUntil(() => view.ShownEvents?.Count == 2, "cow 101's events");
            // Events since calving are expected in this order, with the insemination second.
            Assert.Equal(new[] { "Calving", "Insemination" }, host.OnMain(() => view.ShownEvents.Select(e => e.Name).ToArray()));
            Assert.Equal(CowEventResult.Negative, host.OnMain(() => view.ShownEvents[1].Result));
            // Heat is among the selected event types when the tab opens.
            Assert.Contains(CowEvent.Heat, host.OnMain(() => view.SelectedEvents));
        }

        [Fact]
        public void NewAnimalsOfTheGroupAreShownAlsoAtTheSamePosition()
        {
            // A Subject stands in for the group source, so the test pushes group updates by hand.
            var group = new System.Reactive.Subjects.Subject<GroupModel>();
            var vm = new CowDetailsCollectionViewModel(new[] { new AnimalModel { AnimalNr = 101 } }, group);
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            var fresh = new AnimalModel { AnimalNr = 201 };
            // The current animal sat at index 0, and the pushed group holds 201 at index 0, so 201
            // should become current and Title should be raised with it.
            group.OnNext(new GroupModel { Animals = new List<AnimalModel> { fresh } });
            Assert.Same(fresh, vm.CurrentAnimal);
            Assert.Contains(nameof(vm.CurrentAnimal), raised);
            Assert.Contains(nameof(vm.Title), raised);
        }

        [Fact]
        public void UnknownEnumNamesFallBackToTheDefault()
        {
            // "Inconclusive" names no CowEventResult member, so Result falls back to Unknown
            // instead of making the deserialization throw.
            var model = JsonConvert.DeserializeObject<CowEventModel>("{\"date\":\"2026-12-01T00:00:00Z\",\"name\":\"Treatment\",\"result\":\"Inconclusive\"}");
            Assert.Equal(CowEventResult.Unknown, model.Result);
            // A JSON null stays null, so Result is nullable and the fallback applies only to
            // unknown names.
            Assert.Null(JsonConvert.DeserializeObject<CowEventModel>("{\"result\":null}").Result);
            // Lower-case "positive" still maps to Positive, so name matching ignores case.
            Assert.Equal(CowEventResult.Positive, JsonConvert.DeserializeObject<CowEventModel>("{\"result\":\"positive\"}").Result);
        }

        [Fact]
        public void TheActivityChartShowsTheCowsMeasurementsAndEvents()
        {
            var (host, page) = Open(102, CurrentCollectionPage.ActivityChart);
            using var _ = host;
            var tab = host.OnMain(() => page.Children[2]);
            // Series 0 with eight points marks the activity as loaded; the next asserts read the
            // first two values of the first three line series.
            host.WaitUntil(() => Plot(host, tab) is PlotModel p && Ys(p, 0).Count == 8, "cow 102's activity");
            var plot = Plot(host, tab);
            Assert.Equal(new double[] { 29, 34 }, Ys(plot, 0).Take(2));
            Assert.Equal(new[] { 0.3, 0.1 }, Ys(plot, 1).Take(2));
            Assert.Equal(new double[] { 101, 84 }, Ys(plot, 2).Take(2));
            // Three line annotations come from the cow itself, its group and the parent group.
            host.WaitUntil(() => plot.Annotations.OfType<LineAnnotation>().Count() == 3, "the cow's, its group's and the parent group's event marks");
            Assert.Contains(plot.Annotations.OfType<LineAnnotation>(), a => a.Text.Contains("Ration change"));
            // A manual fetch keeps the stored activity's five minutes, so a later load asks the server again.
            var vm = host.OnMain(() => (ActivityChartViewModel)tab.BindingContext);
            var shown = host.OnMain(() => vm.ChartData);
            // FetchChart is reached through an IChartViewModel cast.
            host.OnMain(() => ((IChartViewModel)vm).FetchChart.Execute(null));
            host.WaitUntil(() => vm.ChartData != shown, "the fetched activity");
            // Akavache's LocalMachine store is read from its JSON file under the host's data
            // directory, keyed by the animal ID plus "_ACTIVITY".
            var stored = JObject.Parse(File.ReadAllText(Path.Combine(host.DataDir, "data", "akavache-LocalMachine.json")))[$"{vm.Animal.AnimalID}_ACTIVITY"];
            // A null Expires makes the lifted comparison false, so the assert also requires that
            // an expiry is stored.
            Assert.True(stored.Value<DateTime?>("Expires") <= DateTime.Now.AddMinutes(5));
        }

        [Fact]
        public void TheTemperatureChartFollowsTheUnitSetting()
        {
            var (host, page) = Open(101, CurrentCollectionPage.TemperatureChart);
            using var _ = host;
            var tab = host.OnMain(() => page.Children[5]);
            host.WaitUntil(() => Plot(host, tab) is PlotModel p && Ys(p, 0).Count == 8, "cow 101's temperatures");
            // The first temperature is compared to three decimal places.
            Assert.Equal(38.7 + 0.5, Ys(Plot(host, tab), 0)[0], 3);
            var degrees = Plot(host, tab).Axes.First(a => a.Position == OxyPlot.Axes.AxisPosition.Left);
            // The left axis formats whole degrees with no decimals.
            Assert.Equal(new[] { "37", "38", "39", "40" }, new double[] { 37, 38, 39, 40 }.Select(degrees.LabelFormatter));
            host.OnMain(() => BradaRio.UserSettings.Instance.FahrenheitEnabled = true);
            var animal = host.OnMain(() => page.ViewModel.CurrentAnimal);
            // After the setting changes, a new TemperatureChartPage is built for the same cow and
            // is read instead of tab 5.
            var fahrenheit = host.OnMain(() => new TemperatureChartPage(animal));
            host.WaitUntil(() => Plot(host, fahrenheit) is PlotModel p && Ys(p, 0).Count == 8, "the temperatures in °F");
            // 38.7 °C × 9/5 + 32 = 101.66 °F, plus the same 0.5 as in Celsius, gives 102.16.
            Assert.Equal(38.7 * 9 / 5 + 32 + 0.5, Ys(Plot(host, fahrenheit), 0)[0], 3);
        }

        [Fact]
        public void TheBehaviourChartsShowPercentPerBehaviour()
        {
            var (host, page) = Open(101, CurrentCollectionPage.BehaviourChart);
            using var _ = host;
            var day = host.OnMain(() => page.Children[3]);
            var hour = host.OnMain(() => page.Children[4]);
            // The per-day chart only has to show some columns; the by-hour chart needs eight items
            // per series.
            host.WaitUntil(() => Plot(host, day)?.Series.OfType<ColumnSeries>().FirstOrDefault()?.Items.Count > 0, "cow 101's behaviour per day");
            host.WaitUntil(() => Plot(host, hour)?.Series.OfType<ColumnSeries>().FirstOrDefault()?.Items.Count == 8, "cow 101's behaviour by hour");
            // Takes the first item of each column series, one value per behaviour, for the first
            // hour.
            var first = Plot(host, hour).Series.OfType<ColumnSeries>().Select(s => s.Items[0].Value).ToList();
            var minutes = new double[] { 59, 105, 123, 43, 30 };
            // The minutes add up to 360, so the expected percentages are 59 → 16.39, 105 → 29.17,
            // 123 → 34.17, 43 → 11.94 and 30 → 8.33, each within 0.01.
            Assert.Equal(minutes.Select(m => m * 100 / minutes.Sum()), first, new Close());
        }

        [Fact]
        public void ACowWithoutMeasurementsShowsTheNoDataText()
        {
            var (host, page) = Open(104, CurrentCollectionPage.ActivityChart);
            using var _ = host;
            var activity = host.OnMain(() => page.Children[2]);
            var temperature = host.OnMain(() => page.Children[5]);
            // Cow 104 has no measurements, so each chart shows the app's no-data text as a
            // rectangle annotation instead of points.
            host.WaitUntil(() => Plot(host, activity) is PlotModel p && Overlay(p).Contains(WordConstantsNoData), "the activity no-data text");
            host.WaitUntil(() => Plot(host, temperature) is PlotModel p && Overlay(p).Contains(WordConstantsNoData), "the temperature no-data text");
        }

        /// <summary>
        /// The text is read from the app's own constant, so the test follows any change to its
        /// wording.
        /// </summary>
        static string WordConstantsNoData => BradaRio.ChartModels.WordConstants.NoData;

        class Close : IEqualityComparer<double>
        {
            /// <summary>
            /// Values within 0.01 count as equal, which absorbs rounding in the percentage sums.
            /// </summary>
            public bool Equals(double x, double y) => Math.Abs(x - y) < 0.01;
            /// <summary>
            /// Every value hashes to 0, so equality rests on Equals alone; values within the
            /// tolerance would otherwise hash apart.
            /// </summary>
            public int GetHashCode(double obj) => 0;
        }
    }
}
