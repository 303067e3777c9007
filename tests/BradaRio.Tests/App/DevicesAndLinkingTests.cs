/*
 * Tests the device list, linking and delinking screens end to end through an AppHost. Each UI test
 * signs in, picks a company, opens a side-menu entry, and then works the controls found by name.
 * It taps rows, presses buttons and keyboard keys, and waits with WaitUntil until lists or pages
 * reach the expected contents. Finally it reads the server's state through the same API client the
 * app uses. All control access runs through host.OnMain on the main thread. One test checks the
 * reactive collection directly, and others build a view model or page themselves instead of
 * reaching it through taps.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.CustomControls;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using Xamarin.Forms;
using Xunit;
using NativePicker = ObtaVel.iOS.BarcodePicker;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// The xUnit collection named App keeps these tests from running in parallel with other classes
    /// in that collection, which share static state such as Application.Current.
    /// </summary>
    [Collection("App")]
    public class DevicesAndLinkingTests
    {
        // Signs in as farmer, chooses C1, then opens a menu entry as the side menu does.
        static (AppHost Host, T Page) Open<T>(Func<MenuViewModel, ReactiveUI.ReactiveCommand<Unit, Unit>> entry) where T : Page
        {
            // The host is created outside the try so that a failure during sign-in or navigation
            // disposes it before rethrowing; on success the caller owns it and must dispose it.
            var host = new AppHost();
            try
            {
                return (host, SignInAndOpen<T>(host, entry));
            }
            catch
            {
                host.Dispose();
                throw;
            }
        }

        static T SignInAndOpen<T>(AppHost host, Func<MenuViewModel, ReactiveUI.ReactiveCommand<Unit, Unit>> entry) where T : Page
        {
            // SignIn's result is passed straight to ChooseCompany, so the company is chosen on the
            // page that sign-in leads to.
            host.ChooseCompany(host.SignIn());
            // The command's result is subscribed with empty handlers, so an error from it is
            // swallowed here and shows only as WaitForPage timing out.
            host.OnMain(() => entry(new MenuViewModel()).Execute().Subscribe(_ => { }, _ => { }));
            return host.WaitForPage<T>();
        }

        /// <summary>
        /// Blocks on the factory's task to get the app's API client, so assertions read the
        /// server's state rather than what the screen shows.
        /// </summary>
        static IIBradaRioService Api(AppHost host) => host.Service<IBradaRioApiServiceFactory>().GetInstance().Result;

        /// <summary>
        /// Maps each item of ItemsSource through text on the main thread; a null ItemsSource gives
        /// an empty array, so WaitUntil can poll before the list is filled.
        /// </summary>
        static string[] Rows(AppHost host, ListView list, Func<object, object> text) =>
            host.OnMain(() => list.ItemsSource?.Cast<object>().Select(i => text(i)?.ToString()).ToArray() ?? new string[0]);

        /// <summary>
        /// Recursively unwraps a NavigationPage to its current page and a MasterDetailPage to its
        /// detail, so a detail holding a navigation stack resolves to the page on screen.
        /// </summary>
        static Page Top(Page p) => p switch { NavigationPage n => Top(n.CurrentPage), MasterDetailPage m => Top(m.Detail), _ => p };

        static void Click(AppHost host, Element page, string name) => host.OnMain(() => page.FindByName<Button>(name).SendClicked());

        [Fact]
        public void TheDeviceListShowsTheReceiversAndTheirSensors()
        {
            var (host, page) = Open<DeviceListPage>(m => m.DeviceListCommand);
            // Open returns the host undisposed; this using declaration disposes it when the test
            // ends.
            using var _ = host;
            var list = host.OnMain(() => page.FindByName<ListView>("ParentDevicesList"));
            // The receivers must appear in exactly this order, not just as a set.
            host.WaitUntil(() => Rows(host, list, i => ((DeviceModel)i).Name).SequenceEqual(new[] { "Receiver barn", "Receiver dry pen" }), "the receivers");
            host.OnMain(() => list.NotifyRowTapped(0));
            // Tapping a receiver pushes a second DeviceListPage; the check p != page tells it
            // apart from the first one.
            host.WaitUntil(() => Top(Application.Current.MainPage) is DeviceListPage p && p != page, "the barn's page");
            var children = (DeviceListPage)host.CurrentPage;
            var childList = host.OnMain(() => children.FindByName<ListView>("ParentDevicesList"));
            // The sensors are sorted before comparing because their order is not fixed; as
            // strings, "Sensor 11" sorts before "Sensor 2".
            host.WaitUntil(() => Rows(host, childList, i => ((DeviceModel)i).Name).OrderBy(n => n).SequenceEqual(new[] { "Sensor 1", "Sensor 11", "Sensor 2", "Sensor 3", "Sensor 9" }), "the barn's sensors");
            // Typing "1" into the page's only SearchBar keeps names containing it: of the five
            // sensors, only "Sensor 1" and "Sensor 11" do.
            host.OnMain(() => ((StackLayout)children.Content).Children.OfType<SearchBar>().Single().Text = "1");
            // This is asserted at once without waiting, so the filter must apply as soon as the
            // text is set.
            Assert.Equal(new[] { "Sensor 1", "Sensor 11" }, Rows(host, childList, i => ((DeviceModel)i).Name).OrderBy(n => n));
        }

        [Fact]
        public void TheDeviceListsObservableCollectionFollowsRemovalsAndReplacements()
        {
            var mirror = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Changes to list are mirrored into the assigned ObservableCollection.
            var list = new BradaRio.Utilities.ReactiveObservableCollection<string>(new[] { "a", "b", "c" }) { ObservableCollection = mirror };
            list.Remove("a");
            // After removing "a" the list is [b, c]; writing index 0 replaces "b" with "d", giving
            // [d, c], which sorted is c, d.
            list[0] = "d";
            Assert.Equal(new[] { "c", "d" }, mirror.OrderBy(x => x));
        }

        [Fact]
        public void LinkingACowToAFreeSensorChangesTheServerAndTheLists()
        {
            var (host, page) = Open<LinkingSelectCowPage>(m => m.LinkingCommand);
            using var _ = host;
            var cows = host.OnMain(() => page.FindByName<ListView>("CowList"));
            // Row items are the cow numbers themselves; only cows without a sensor, 107 and 108,
            // are listed.
            host.WaitUntil(() => Rows(host, cows, i => i).SequenceEqual(new[] { "107", "108" }), "the unlinked cows");
            host.OnMain(() => page.FindByName<SearchBar>("CowSearchBar_Hex").Text = "108");
            host.WaitUntil(() => Rows(host, cows, i => i).SequenceEqual(new[] { "108" }), "cow 108 found");
            // A row must be selected before the detail button moves on to choosing a sensor.
            host.OnMain(() => cows.NotifyRowTapped(0));
            Click(host, page, "LinkingSelectCowVmAnimalDetail");
            var sensors = host.WaitForPage<LinkingSelectSensorPage>();
            var sensorList = host.OnMain(() => sensors.FindByName<ListView>("SensorList"));
            // Two free sensors are listed before anything is typed.
            host.WaitUntil(() => Rows(host, sensorList, i => ((LinkableDeviceDto)i).MacAddress).Length == 2, "the free sensors");
            // Pressing the keyboard's "1" button twice types "11", which narrows the list to the
            // one sensor whose MAC address ends in 11.
            host.OnMain(() => Array.ForEach(new[] { "1", "1" }, key => sensors.FindByName<HexadecimalKeyboard>("HexKeyboard").Children.OfType<Button>().First(b => b.Text == key).SendClicked()));
            host.WaitUntil(() => Rows(host, sensorList, i => ((LinkableDeviceDto)i).MacAddress).SequenceEqual(new[] { "00:1B:C5:0A:00:00:00:11" }), "sensor 11 typed");
            host.OnMain(() => sensorList.NotifyRowTapped(0));
            Click(host, sensors, "LinkingSelectSensorVmDeviceDetail");
            var execute = host.WaitForPage<LinkingExecutePage>();
            // The OK button is found by its text among the execute page's StackLayout children.
            host.OnMain(() => ((StackLayout)execute.Content).Children.OfType<Button>().First(b => b.Text == "OK").SendClicked());
            // After linking, the app returns to this same cow page, and 108 leaves the unlinked
            // list.
            host.WaitUntil(() => Top(Application.Current.MainPage) == page && Rows(host, cows, i => i).SequenceEqual(new[] { "107" }), "back on the cows, 108 linked");
            // The server side must agree: animal 8 now carries sensor 11's MAC address.
            Assert.Equal("00:1B:C5:0A:00:00:00:11", Api(host).GetAnimal(8).Result.DeviceIdentifier);
            // From the device side, Sensor 11's animal must be number 108; a null Animal makes the
            // comparison fail rather than throw.
            Assert.Equal(108, Api(host).GetDeviceModels().Result.Single(d => d.Name == "Sensor 11").Animal?.AnimalNr);
        }

        [Fact]
        public void ATermTypedWhileASearchRunsIsSearchedAfterIt()
        {
            var (host, _) = Open<LinkingSelectCowPage>(m => m.LinkingCommand);
            using var __ = host;
            // The view model is created directly on the main thread and loads the free sensors by
            // itself.
            var vm = host.OnMain(() => new LinkingSelectSensorViewModel());
            // Waits for its first load to finish: two results and no refresh in progress.
            host.WaitUntil(() => vm.TotalResults == 2 && !vm.IsRefreshing, "the free sensors");
            host.OnMain(() => { vm.IsRefreshing = true; vm.SearchTerm = "11"; }); // as while a search runs
            System.Threading.Thread.Sleep(1000); // the throttled term arrives meanwhile
            // Once IsRefreshing is false, the term that arrived while it was true must still be
            // searched, leaving only sensor 11.
            host.OnMain(() => vm.IsRefreshing = false);
            host.WaitUntil(() => vm.SearchResults.Select(d => d.MacAddress).SequenceEqual(new[] { "00:1B:C5:0A:00:00:00:11" }), "sensor 11 searched");
        }

        [Fact]
        public void ASensorThatIsNotLinkableShowsTheError()
        {
            var (host, page) = Open<LinkingSelectCowPage>(m => m.LinkingCommand);
            using var _ = host;
            // Animal 7 with sensor 01 is a pair the server refuses; the page must report this in
            // its first label, with a 400 status.
            var vm = new LinkingExecuteViewModel { CowId = 7, DeviceId = "00:1B:C5:0A:00:00:00:01" };
            var execute = host.OnMain(() => new LinkingExecutePage(vm));
            // The execute page is pushed directly, without going through the cow and sensor pages.
            host.OnMain(() => Nav.Push(execute));
            host.OnMain(() => ((StackLayout)execute.Content).Children.OfType<Button>().First(b => b.Text == "OK").SendClicked());
            host.WaitUntil(() => vm.IsLinkingSucceeded == false && ((StackLayout)execute.Content).Children.OfType<Label>().First().Text?.Contains("400") == true, "the refusal");
            // The refused request must leave animal 7 without a device.
            Assert.Null(Api(host).GetAnimal(7).Result.DeviceIdentifier);
        }

        [Fact]
        public void DelinkingACowFoundOnTheKeyboardFreesItsSensor()
        {
            var (host, page) = Open<DelinkingSelectCowPage>(m => m.DelinkingCommand);
            using var _ = host;
            // Presses 1, 0 and 3 on the page's keyboard; the linked cows are filtered to 103.
            host.OnMain(() => Array.ForEach(new[] { "1", "0", "3" }, key => page.FindByName<HexadecimalKeyboard>("HexKeyboard").Children.OfType<Button>().First(b => b.Text == key).SendClicked()));
            host.WaitUntil(() => Rows(host, page.FindByName<ListView>("CowList"), i => ((LinkedAnimalModel)i).AnimalNr).SequenceEqual(new[] { "103" }), "cow 103 found");
            // Reads the label spans of the first templated cell, whose first child is a label with
            // formatted text.
            var spans = host.OnMain(() => ((Label)((StackLayout)((ViewCell)page.FindByName<ListView>("CowList").TemplatedItems[0]).View).Children[0]).FormattedText.Spans.ToList());
            // The span holding the typed number must be bold.
            Assert.Equal(FontAttributes.Bold, spans.Single(s => s.Text == "103").FontAttributes);
            host.OnMain(() => page.FindByName<ListView>("CowList").NotifyRowTapped(0));
            Click(host, page, "DelinkingSelectCowVmAnimalDetail");
            var execute = host.WaitForPage<DelinkingExecutePage>();
            // The execute page's view model is its BindingContext; its DeviceId loads
            // asynchronously, hence the wait that follows.
            var vm = host.OnMain(() => (DelinkingExecuteViewModel)execute.BindingContext);
            host.WaitUntil(() => vm.DeviceId == "00:1B:C5:0A:00:00:00:03", "cow 103's sensor");
            Click(host, execute, "BtnAgree");
            // A successful delinking also clears DeviceId.
            host.WaitUntil(() => vm.IsDelinkingSucceeded == true && vm.DeviceId == null, "the delinking");
            // The freed sensor must be back among the server's linkable devices.
            Assert.Contains(Api(host).GetLinkableDevicesPage(0, 100).Result.LinkableDevices, d => d.MacAddress == "00:1B:C5:0A:00:00:00:03");
        }

        [Fact]
        public void AScannedEarTagFillsTheSearch()
        {
            var (host, page) = Open<DelinkingSelectCowPage>(m => m.DelinkingCommand);
            using var _ = host;
            host.OnMain(() => ((StackLayout)page.Content).Children.OfType<Button>().First(b => b.Text == "Scan").SendClicked());
            // The Scan button shows the barcode picker, and the capture below is only sent once
            // NativePicker.Current is active.
            host.WaitUntil(() => NativePicker.Current?.Active == true, "the scanner");
            // Capture delivers this EAN-13 code as a scan result.
            host.OnMain(() => NativePicker.Current.Capture(new ObtaVel.iOS.Barcode("NL 1001 0105", "ean13")));
            host.WaitUntil(() => Rows(host, page.FindByName<ListView>("CowList"), i => ((LinkedAnimalModel)i).AnimalNr).SequenceEqual(new[] { "105" }), "cow 105 found");
            // The scanned text goes into the search entry unchanged, and it finds cow 105.
            Assert.Equal("NL 1001 0105", host.OnMain(() => page.FindByName<Entry>("CowSearchEntry").Text));
        }
    }
}
