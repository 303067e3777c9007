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
        /// <param name="intialAnimal">Animal that page should show</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CowDetailsCollectionPage(SecurityPageModel security,
                                        IReadOnlyList<AnimalModel> animalList,
                                        AnimalModel intialAnimal,
                                        CurrenCollectionPage initialPage)
        {

            ViewModel = new CowDetailsCollectionViewModel(animalList, GroupState.Ready.ToEmptyGroupModelObservable());
            ViewModel.Position = Math.Max(0, animalList.ToList().IndexOf(intialAnimal));

            _numberOfPagesKeepingInIdleState = 2;

            SetCurrentAnimal();

            Children.Add(new ContentPage { Title = nameof(CurrenCollectionPage.CowDetails), BindingContext = ViewModel });
            Children.Add(new CowEventsPage(intialAnimal));
            Children.Add(new ContentPage { Title = nameof(CurrenCollectionPage.ActivityChart), BindingContext = ViewModel });
            Children.Add(new BehaviourChartPage(intialAnimal));
            Children.Add(new BehaviourByHourChartPage(intialAnimal));
            Children.Add(new TemperatureChartPage(intialAnimal));
            CurrentPage = Children[Math.Min((int) initialPage, Children.Count - 1)];

            Observable.FromEventPattern(h => this.CurrentPageChanged += h,
                                        h => this.CurrentPageChanged -= h)
                      .Select(_ => (CurrenCollectionPage) Children.IndexOf(CurrentPage))
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(SetCurrentPage);

            Title = $"{security.AppNameAbbreviated}";

            BindingContext = this.ViewModel;

            _pageAnalyticsHelper = new PageAnalyticsHelper(this.GetType(), ViewModel.GetType());
        }


        /// <summary>
        /// Overriden event appearing
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAppearing()
        {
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTitle()
        {
            switch ((CurrenCollectionPage) Children.IndexOf(CurrentPage))
            {
                case CurrenCollectionPage.Dashboard:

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
            Analytics.TrackEvent("User tapped on an alert button", new System.Collections.Generic.Dictionary<string, string> { { "AlertData", alertButton?.CurrentAlertType.ToString() } });
        }

        /// <summary>
        /// Set current page via
        /// </summary>
        /// <param name="currentPage">Page to set</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentPage(CurrenCollectionPage currentPage)
        {
            var latestApplicationSetting =
                    BlobCache.UserAccount.GetLatestObject<ApplicationSettings>();

            switch (currentPage)
            {
                case CurrenCollectionPage.CyclePrediction:
                    Analytics.TrackEvent($"Navigation -> To Fertility: cycle page");

                    latestApplicationSetting.CowDetailsCarouselPosition = (int) CurrenCollectionPage.CyclePrediction;
                    break;

                case CurrenCollectionPage.NutritionT1D:
                case CurrenCollectionPage.NutritionT2D:
                    Analytics.TrackEvent($"Navigation -> To Nutrition: " +
                                         $"(T1D: {latestApplicationSetting.IsSeperationT1D}, " +
                                         $"T2D: {!latestApplicationSetting.IsSeperationT1D})");

                    latestApplicationSetting.CowDetailsCarouselPosition = (int) CurrenCollectionPage.NutritionT1D;
                    break;

                default:

                    latestApplicationSetting.CowDetailsCarouselPosition = (int) currentPage;
                    break;
            }

            BlobCache.UserAccount
                     .InsertObject(key: BradaRioGlobals.PersistantApplicationSettingsKey,
                                   value: latestApplicationSetting)
                     .Subscribe();

            SetTitle();
        }

    }
}
