using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using Newtonsoft.Json;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class LinkingSelectCowViewModel : ReactiveObject
    {
        #region Fields
        private string _prevSearchTerm;
        private int _numberOfSelectedCows = 0;
        private readonly ReactiveCommand<Unit, Unit> _cowsFetchCommand;
        private IList<CowToShow> _allLinkableCows;
        private IList<CowToShow> _selectedCows;
        #endregion

        #region Properties
        [Reactive]
        public string Title { set; get; }
        [Reactive]
        public string Icon { set; get; }
        [Reactive]
        public string SearchTerm { set; get; }
        [Reactive]
        public ReactiveObservableCollection<CowToShow> CowsList { set; get; }
        [Reactive]
        public bool IsEmptyList { set; get; }
        public int NumberOfSelectedCows
        {
            get
            {
                return _numberOfSelectedCows;
            }
            set
            {
                _numberOfSelectedCows = value > 0 ? value : 0;
            }
        }
        [Reactive]
        public bool IsRefreshing { set; get; } = false;
        [Reactive]
        public CowToShow SelectedCow { set; get; }

        /// <summary>
        /// Fetch the cows from local database
        /// </summary>
        public ReactiveCommand<Unit, Unit> CowsFetchCommand
        {
            get
            {
                return _cowsFetchCommand;
            }
        }

        #endregion
        public LinkingSelectCowViewModel()
        {
            IObservable<(bool isNotRefreshing, int listCount)> canFetch =
                this.WhenAnyValue(
                    x => x.IsRefreshing,
                    isRefreshing => (!isRefreshing, CowsList?.Count ?? 0));

            _cowsFetchCommand = ReactiveCommand.CreateFromTask(
                 (cancellationToken) => Task.Run(async () => { await ShowSelectedNumberInTitle(); IsRefreshing = false; }, cancellationToken),
                 canExecute: canFetch.Select(w => w.isNotRefreshing));

            _cowsFetchCommand.ThrownExceptions.ObserveOn(RxApp.MainThreadScheduler).Subscribe(ex =>
            {
                this.Log().Error(ex, "Error while trying to refresh Data!");
#if DEBUG
                throw (ex);
#endif
            });

            this.WhenAnyValue(x => x.SearchTerm).Throttle(TimeSpan.FromMilliseconds(Constants.WHEN_ANY_VALUE_THROTTLE_TIME)).ObserveOn(RxApp.MainThreadScheduler).Subscribe(r =>
            {
                if (_prevSearchTerm != SearchTerm)
                {
                    _prevSearchTerm = SearchTerm;

                    var list = (_allLinkableCows ?? new List<CowToShow>()).Where(w => w.AnimalNr?.ToString().Contains(SearchTerm ?? string.Empty) ?? false);

                    if (list.Any())
                    {
                        IsEmptyList = false;
                        CowsList = new ReactiveObservableCollection<CowToShow>(list);
                    }
                    else
                    {
                        // show all cows
                        IsEmptyList = true;
                        CowsList = new ReactiveObservableCollection<CowToShow>(_allLinkableCows ?? new List<CowToShow>());
                    }

                }
            });
        }

        /// <summary>
        /// Loads all cows from the local database into the list
        /// </summary>
        public Task ShowSelectedNumberInTitle()
        {
            return Task.Run(async () =>
            {
                try
                {
                    var modelBaseList = await RxPatterns.WebserviceCall.ExecuteAndLoadAnimalsAsync(Locator.Current.GetService<IAuthorizationService>(), "MotionIndex");

                    if (modelBaseList != null)
                    {
                        var modelList = modelBaseList as AnimalModel[] ?? modelBaseList.ToArray();

                        _allLinkableCows = modelList.Where(animal => string.IsNullOrEmpty(animal.DeviceIdentifier)).OrderBy(animal => animal.AnimalNr).Select(animal =>
                        {
                            return new CowToShow()
                            {
                                Id = animal.Id,
                                AnimalNr = animal.AnimalNr
                            };

                        }).ToList();

                        await Observable.Start(() =>
                        {
                            CowsList = new ReactiveObservableCollection<CowToShow>(_allLinkableCows);
                            IsEmptyList = _allLinkableCows.Count == 0;
                            Title = $"({_allLinkableCows.Count})";
                        }, RxApp.MainThreadScheduler);
                    }
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex);
                }
            });
        }

        public class CowToShow : ReactiveObject
        {
            private int _id;
            public int Id
            {
                get => _id;
                set
                {
                    _id = value;
                }
            }
            private int? _animalNr;
            public int? AnimalNr
            {
                get
                {
                    return _animalNr;
                }
                set
                {
                    _animalNr = value;
                }
            }

            public override string ToString() => AnimalNr?.ToString();
        }
    }
}
