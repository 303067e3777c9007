/*
 * Builds a tabbed page with one behaviour chart tab per cow event (calving, dry-off, heat, in that
 * order). It opens on the tab saved in the user's application settings. Each time the user
 * switches tabs, it saves the new tab index back and logs an analytics event for certain indices.
 */
using System;
using Akavache;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ReactiveUI;
using System.Runtime.CompilerServices;
using BradaRio.Models;
using OxyPlot;
using BradaRio.Utilities;
using BradaRio.Enums;
using Splat;
using BradaRio.Extensions;

namespace BradaRio.Views
{
    /// <summary>
    /// Collection of additional behavior around event charts
    /// </summary>
    public class BehaviourAroundEventChartCollectionPage : TabbedPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BehaviourAroundEventChartCollectionPage()
        {
            Title = "Behaviour around event";
            // The saved position may be out of range, so it is clamped before use.
            var position = BlobCache.UserAccount.GetLatestObject<ApplicationSettings>().BehaviourAroundEventCarouselPosition;
            foreach (var eventName in new[] { CowEvent.Calving, CowEvent.DryOff, CowEvent.Heat })
            {
                Children.Add(new BaseBehaviourAroundEventChartPage(eventName.ToString(), eventName.ToString())
                {
                    BindingContext = new BehaviourAroundEventViewModel(eventName.ToString(), eventName.ToString(), "chart")
                });
            }
            // Clamped to the three tab indices, so a saved 5 opens the last tab (index 2) and a
            // saved -1 opens the first.
            CurrentPage = Children[Math.Clamp(position, 0, Children.Count - 1)];
            // Attached only after the saved tab is restored, so the restore itself does not write
            // the same position back.
            CurrentPageChanged += (sender, e) => SetCurrentPage(Children.IndexOf(CurrentPage));
        }

        /// <summary>
        /// Action on setting the current page
        /// </summary>
        /// <param name="currentPage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentPage(int currentPage)
        {
            // The whole settings object is read, changed in one field and written back under the
            // shared settings key, so the other saved settings are kept.
            var settingsObject = BlobCache.UserAccount.GetLatestObject<ApplicationSettings>();

            settingsObject.BehaviourAroundEventCarouselPosition = currentPage;

            BlobCache.UserAccount
                     .InsertObject(key: BradaRioGlobals.PersistentApplicationSettingsKey,
                                   value: settingsObject)
                     .Subscribe();

            // The tab index is cast to the page-state enum; only indices equal to EnterParameter
            // or Display log a navigation event, and any other index logs nothing.
            switch ((BehaviourAroundEventChartCollectionPageState) currentPage)
            {
                case BehaviourAroundEventChartCollectionPageState.EnterParameter:
                    Analytics.TrackEvent($"Navigation -> From Charts -> To Enter");
                    break;
                case BehaviourAroundEventChartCollectionPageState.Display:
                    Analytics.TrackEvent($"Navigation -> From Enter -> To Charts");
                    break;

            }
        }

    }
}//end namespace BradaRio.Views
