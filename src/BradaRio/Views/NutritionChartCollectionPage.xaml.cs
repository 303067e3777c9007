/*
 * Shows a group's nutrition as two tabs, by day and by hour, with the group's label as the page
 * title. After building the tabs, the constructor looks through every cached nutrition page model
 * on a background thread. For each Ready model with the same group id, it swaps that model's group
 * in on the main thread; read errors are reported to analytics and crash tracking instead.
 */
using System;
using Akavache;
using BradaRio.Enums;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using BradaRio.Models;

namespace BradaRio.Views
{
    /// <summary>
    /// Collection of nutrition related charts
    /// </summary>
    public class NutritionChartCollectionPage : TabbedPage
    {
        private GroupModel _groupToShow;

        public GroupModel Group 
        {
            get => _groupToShow;
            set 
            {
                _groupToShow = value;

                // A null group or label gives an empty title.
                this.Title = _groupToShow?.GroupLabel ?? "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NutritionChartCollectionPage(GroupModel GroupToShow)
        {
            Group = GroupToShow;
            Children.Add(new NutritionByDayChartPage(GroupToShow));
            Children.Add(new NutritionByHourChartPage(GroupToShow));

            // If several cached models match, each replaces the group in turn and the last one
            // wins; the chart tabs keep the group passed in.
            BlobCache.UserAccount.GetAllObjects<NutritionPageModel>()
                                 .SelectMany(x => x)
                                 .Where(x => x.GroupState == GroupState.Ready && x.Group?.Id == GroupToShow?.Id)
                                 .SubscribeOn(RxApp.TaskpoolScheduler)
                                 .Subscribe(x =>
                                 {
                                     // Results may arrive off the UI thread, so page changes are
                                     // posted to the main thread.
                                     Device.BeginInvokeOnMainThread(() =>
                                     {
                                         this.Group = x.Group;
                                         this.Title = x.Group.GroupLabel;
                                     });
                                 },
                                 ex =>
                                 {
                                     Device.BeginInvokeOnMainThread(() =>
                                     {
                                         Analytics.TrackEvent("Error failed to get nutrition page model");

                                         Crashes.TrackError(ex);
                                     });
                                 });
        }
    }
}
