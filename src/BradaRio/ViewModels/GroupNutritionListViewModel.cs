using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Views;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class GroupNutritionListViewModel : ReactiveObject
    {
        private class GroupNameComparer : IComparer<GroupModel>
        {
            NumericBeforeAlphanumericComparer _subComparer;
            public GroupNameComparer()
            {
                _subComparer = new NumericBeforeAlphanumericComparer();
            }
            public int Compare(GroupModel x, GroupModel y)
            {
                return _subComparer.Compare(x.Name, y.Name);
            }
        }
        private ReactiveList<GroupModel> _nutritionGroups;
        private ReactiveCommand<GroupModel, Unit> _navigateToNutritionChart;
        [Reactive]
        public string Title { set; get; }
        [Reactive]
        public string Icon { set; get; }

        public ReactiveList<GroupModel> NutritionGroups
        {
            get
            {
                return _nutritionGroups;
            }
            set
            {
                if (_nutritionGroups != value)
                {
                    this.RaiseAndSetIfChanged(ref _nutritionGroups, value);
                }
            }
        }

        public ReactiveCommand<GroupModel, Unit> NavigateToNutritionChart
        {
            get
            {
                return _navigateToNutritionChart;
            }
            private set
            {
                _navigateToNutritionChart = value;
            }
        }

        public IObservable<Unit> GetGroupNutritionData(GroupModel group) => NavigateToNutritionChart.Execute(group);

        public GroupNutritionListViewModel()
        {
            Title = "TodaysNutrition".Translate();
            Icon = "FeedingInverted.png";
            NavigateToNutritionChart = ReactiveCommand.CreateFromTask<GroupModel>(async (group) =>
            {
                var main = Xamarin.Forms.Application.Current.MainPage;
                await ((main as Xamarin.Forms.MasterDetailPage)?.Detail?.Navigation ?? main.Navigation).PushAsync(new NutritionChartCollectionPage(group));
            });

            NavigateToNutritionChart.ThrownExceptions.ObserveOn(RxApp.MainThreadScheduler).Subscribe(ex =>
            {
                this.Log().Error(ex, "Error while trying to execute NavigateToNutritionChart command!");
#if DEBUG
                throw (ex);
#endif
            });

            Observable.Start(
                ()=>
                    {
                        var nutritionGroups = new ReactiveList<GroupModel>((from physical in RxPatterns.PhysicalGroups().ToEnumerable()
                                                                            where physical.NutritionGroups.Any()
                                                                               from @group in physical.NutritionGroups
                                                                               select @group).ToImmutableList())
                        {
                            ChangeTrackingEnabled = true
                        };

                        return new ReactiveList<GroupModel>(nutritionGroups.CreateDerivedCollection(group => group, filter:(group)=>group.Animals.Any(), orderer:(x,y)=>new GroupNameComparer().Compare(x,y) ));
                    },
                RxApp.TaskpoolScheduler
            ).ObserveOn(RxApp.MainThreadScheduler).Subscribe(groups => NutritionGroups = groups, ex => this.Log().Error(ex, "Error while loading the nutrition groups!"));
        }
    }
}
