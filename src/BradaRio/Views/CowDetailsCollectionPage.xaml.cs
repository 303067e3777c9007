/*
 * Shows one animal at a time as six tabs (details, events, activity, behaviour, behaviour by hour,
 * temperature), and the toolbar steps to the previous or next animal of a list. The view model's
 * Position selects the animal; each change tears down and rebuilds the tabs for the new animal
 * while keeping the tab index the user was on. Every tab switch is saved to the user's application
 * settings, so a later page opens on the same tab. The title shows the animal except on the
 * dashboard tab, and appearing and disappearing are timed through a page analytics helper.
 */
using System;
using Akavache;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using BradaRio.Utilities;
using Microsoft.AppCenter.Analytics;
using ReactiveUI;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.Views
{
    public class CowDetailsCollectionPage : TabbedPage
    {
        private int _numberOfPagesKeepingInIdleState;
        private PageAnalyticsHelper _pageAnalyticsHelper;

        public CowDetailsCollectionViewModel ViewModel { get; }

        private readonly TabbedPage _behaviourTabbedPageIOS;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="security"> Security model </param>
        /// <param name="initialAnimal">Animal that page should show</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CowDetailsCollectionPage(SecurityPageModel security,
                                        IReadOnlyList<AnimalModel> animalList,
                                        AnimalModel initialAnimal,
                                        CurrentCollectionPage initialPage)
        {

            ViewModel = new CowDetailsCollectionViewModel(animalList, GroupState.Ready.ToEmptyGroupModelObservable());
            // IndexOf gives -1 when the initial animal is not in the list, which Math.Max turns
            // into 0, the first animal.
            ViewModel.Position = Math.Max(0, animalList.ToList().IndexOf(initialAnimal));

            _numberOfPagesKeepingInIdleState = 2;

            Title = $"{security.AppNameAbbreviated}";
            SetCurrentAnimal();

            ShowAnimalTabs(initialPage);
            // Skip(1) drops the value WhenAnyValue emits at once, since the tabs were just built.
            // Later changes from Previous/Next rebuild the tabs on the tab index currently shown,
            // or on index 0 when no tab is selected.
            ViewModel.WhenAnyValue(x => x.Position).Skip(1).Subscribe(_ => ShowAnimalTabs((CurrentCollectionPage) Math.Max(0, Children.IndexOf(CurrentPage))));
            ToolbarItems.Add(new ToolbarItem { Text = "Previous", Command = ViewModel.PreviousCowCommand });
            ToolbarItems.Add(new ToolbarItem { Text = "Next", Command = ViewModel.NextCowCommand });

            // Tab changes are mapped to their index, and -1, which occurs while no tab or a
            // removed tab is current, is dropped. The rest are saved on the main thread;
            // rebuilding the tabs also raises this event, so the restored tab is saved too.
            Observable.FromEventPattern(h => this.CurrentPageChanged += h,
                                        h => this.CurrentPageChanged -= h)
                      .Select(_ => (CurrentCollectionPage) Children.IndexOf(CurrentPage))
                      .Where(page => page >= 0)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(SetCurrentPage);
            // A closed page's charts stop loading.
            this.WhenAnyValue(x => x.Parent).Skip(1).Where(parent => parent == null).Subscribe(_ => DisposeAnimalTabs());

            BindingContext = this.ViewModel;

            _pageAnalyticsHelper = new PageAnalyticsHelper(this.GetType(), ViewModel.GetType());
        }


        // Opens on the tab the user last looked at.
        public CowDetailsCollectionPage(SecurityPageModel security, IReadOnlyList<AnimalModel> animalList, AnimalModel initialAnimal)
            : this(security, animalList, initialAnimal,
                   (CurrentCollectionPage) Math.Min(Math.Max(0, BlobCache.UserAccount.GetLatestObject<ApplicationSettings>().CowDetailsCarouselPosition), (int) CurrentCollectionPage.TemperatureChart))
        {
        }

        /// <summary>
        /// Overriden event appearing
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAppearing()
        {
            // Appearing is logged against the enter time the helper itself recorded.
            _pageAnalyticsHelper.LogAppearing(_pageAnalyticsHelper.LogEnterRelativeTime);

            base.OnAppearing();
        }

        /// <summary>
        /// Overriden disappearing event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDisappearing()
        {
            _pageAnalyticsHelper.LogExit();

            base.OnDisappearing();
        }

        // The tabs of the current animal, in the order CurrentCollectionPage names them; page is the tab to show.
        private void ShowAnimalTabs(CurrentCollectionPage page)
        {
            // The animal is read first; a null animal leaves the page with no tabs.
            var animal = ViewModel.CurrentAnimal;
            // Old tab view models are disposed before Clear removes the tabs that hold them.
            DisposeAnimalTabs();
            Children.Clear();
            if (animal == null)
                return;
            // Tabs are added in the order CurrentCollectionPage indexes them; changing this order
            // would shift every saved and restored tab index.
            var details = new ListView();
            details.SetBinding(ListView.ItemsSourceProperty, nameof(CowDetailViewModel.Details));
            Children.Add(new ContentPage { Title = BradaRio.Translations.AppResources.animal_details_title, Content = details, BindingContext = new CowDetailViewModel(animal) });
            Children.Add(new CowEventsPage(animal) { Title = BradaRio.Translations.AppResources.animal_events_title });
            var activity = new ActivityChartViewModel { Animal = animal };
            var plot = new OxyPlot.Xamarin.Forms.PlotView();
            plot.SetBinding(OxyPlot.Xamarin.Forms.PlotView.ModelProperty, "ChartModel.PlotModel");
            Children.Add(new ContentPage { Title = BradaRio.Resx.AppResources.ChartActivity_Title, Content = plot, BindingContext = activity });
            // Starts loading the activity chart now; the empty error handler keeps a failed load
            // from throwing.
            activity.LoadChart.Execute().Subscribe(_ => { }, _ => { });
            Children.Add(new BehaviourChartPage(animal) { Title = BradaRio.Translations.AppResources.animal_behaviour_title });
            Children.Add(new BehaviourByHourChartPage(animal) { Title = BradaRio.Translations.AppResources.animal_behaviour_by_hour_title });
            Children.Add(new TemperatureChartPage(animal) { Title = BradaRio.ChartModels.WordConstants.Temperature });
            // A requested tab beyond the six built is clamped to the last one, index 5, the
            // temperature tab.
            CurrentPage = Children[Math.Min((int) page, Children.Count - 1)];
            SetTitle();
        }

        // The charts of the tabs that go stop loading.
        private void DisposeAnimalTabs()
        {
            // Only binding contexts that implement IDisposable are disposed; the as-cast yields
            // null for the others, which are skipped.
            foreach (var tab in Children) (tab.BindingContext as IDisposable)?.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTitle()
        {
            // The Dashboard tab keeps the current title; any other index shows the animal's text,
            // or null when there is no animal.
            switch ((CurrentCollectionPage) Children.IndexOf(CurrentPage))
            {
                case CurrentCollectionPage.Dashboard:

                    break;

                default:

                    this.Title = ViewModel.CurrentAnimal?.ToString();
                    break;
            }
        }

        /// <summary>
        /// Implementation of the animal.row tap listener
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentAnimal()
        {
            // Tells bindings that the animal fields changed, then recomputes the title for the tab
            // shown.
            ViewModel.RaisePropChangeForAnimalField();

            SetTitle();
        } // end SetCurrentAnimal

        /// <summary>
        /// Registrer alert button tap as event
        /// </summary>
        /// <param name="alertButton">Alert button</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlertButtonSelected(AlertButton alertButton)
        {
            // A null button is logged with a null alert type value.
            Analytics.TrackEvent("User tapped on an alert button", new System.Collections.Generic.Dictionary<string, string> { { "AlertData", alertButton?.CurrentAlertType.ToString() } });
        }

        /// <summary>
        /// Set current page via
        /// </summary>
        /// <param name="currentPage">Page to set</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentPage(CurrentCollectionPage currentPage)
        {
            var latestApplicationSetting =
                    BlobCache.UserAccount.GetLatestObject<ApplicationSettings>();

            // Each case only picks the position to store; the write after the switch saves it for
            // every tab change.
            switch (currentPage)
            {
                case CurrentCollectionPage.CyclePrediction:
                    Analytics.TrackEvent($"Navigation -> To Fertility: cycle page");

                    latestApplicationSetting.CowDetailsCarouselPosition = (int) CurrentCollectionPage.CyclePrediction;
                    break;

                // Both nutrition tabs are saved as NutritionT1D, so the page later reopens on the
                // T1D tab; the event text reports the stored separation flag, with T2D as its
                // negation.
                case CurrentCollectionPage.NutritionT1D:
                case CurrentCollectionPage.NutritionT2D:
                    Analytics.TrackEvent($"Navigation -> To Nutrition: " +
                                         $"(T1D: {latestApplicationSetting.IsSeperationT1D}, " +
                                         $"T2D: {!latestApplicationSetting.IsSeperationT1D})");

                    latestApplicationSetting.CowDetailsCarouselPosition = (int) CurrentCollectionPage.NutritionT1D;
                    break;

                default:

                    // Any other tab is saved as its own index, e.g. the temperature tab as
                    // TemperatureChart.
                    latestApplicationSetting.CowDetailsCarouselPosition = (int) currentPage;
                    break;
            }

            // Written back under the shared settings key with the other settings unchanged, then
            // the title is refreshed for the new tab.
            BlobCache.UserAccount
                     .InsertObject(key: BradaRioGlobals.PersistentApplicationSettingsKey,
                                   value: latestApplicationSetting)
                     .Subscribe();

            SetTitle();
        }

    }
}
