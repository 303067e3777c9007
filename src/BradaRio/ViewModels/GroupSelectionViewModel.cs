/*
 * Loads every physical group into a list sorted by name for selection. The constructor loads
 * nothing; a caller must execute LoadAllGroups, which enumerates RxPatterns.PhysicalGroups
 * synchronously, wraps the result in a change-tracked ReactiveList and publishes a sorted derived
 * view of it through AllGroupsList. Command failures are only logged.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Splat;
using System;
using System.Collections.Immutable;
using System.Reactive;
using System.Reactive.Linq;

namespace BradaRio.ViewModels
{
    public class GroupSelectionViewModel : ReactiveObject
    {
        private ReactiveCommand<Unit, Unit> _loadAllGroups;
        [Reactive]
        public string Title { set; get; }
        [Reactive]
        public string Icon { set; get; }
        private IReactiveDerivedList<PhysicalGroupModel> _allGroupsList;
        public IReactiveDerivedList<PhysicalGroupModel> AllGroupsList
        {
            get
            {
                return _allGroupsList;
            }
            set
            {
                if (_allGroupsList !=value)
                {
                    this.RaiseAndSetIfChanged(ref _allGroupsList, value);
                }
            }
        }

        public ReactiveCommand<Unit, Unit> LoadAllGroups
        {
            get
            {
                return _loadAllGroups;
            }
            private set
            {
                _loadAllGroups = value;
            }
        }

        public GroupSelectionViewModel()
        {
            var unsortedGroupList = new ReactiveList<PhysicalGroupModel>();
            var comparer = new NumericBeforeAlphanumericComparer();
            //Load all groups
            this.LoadAllGroups = ReactiveCommand.Create(
                () =>
                {
                    // Each run replaces the captured list with a fresh snapshot.
                    // ChangeTrackingEnabled makes the list report property changes of its items.
                    unsortedGroupList = new ReactiveList<PhysicalGroupModel>(RxPatterns.PhysicalGroups().ToEnumerable().ToImmutableList())
                    {
                        ChangeTrackingEnabled = true
                    };

                    // The null filter keeps every group. Order comes from comparing Name with
                    // NumericBeforeAlphanumericComparer.
                    AllGroupsList = unsortedGroupList.CreateDerivedCollection(select => select, null, (x, y) => comparer.Compare(x.Name, y.Name));
                });

            this.LoadAllGroups.ThrownExceptions.Subscribe(ex => { this.Log().Error(ex, "LoadAllGroups Exception"); });
        }
    }
}
