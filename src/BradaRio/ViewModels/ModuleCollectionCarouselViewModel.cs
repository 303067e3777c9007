using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using Plugin.Connectivity.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public partial class ModuleCollectionCarouselViewModel : ReactiveObject, IDisposable
	{
		/// <summary>
		/// This class is in charge of syncing all animals.
		/// Usually it should already be initialized if the user has already seen previous views in the app (eg. the Dashboard).
		/// But it could happen that the individuals module precedes to initialize it, then it will be initialized from the constructor if needed
		/// </summary>
		private readonly DataSyncService _alertsSyncService;

		/// <summary>
		/// Used to share the datasync state between the several tabs of this view, so that when it ends all is updated without any further load
		/// </summary>
		private readonly object _currentlyLoadingLock;
		/// <summary>
		/// Checked and set under _currentlyLoadingLock, so only one reload runs at a time.
		/// </summary>
		private bool _currentlyLoading;

        /// <summary>
		/// Used to share the first load state between the several tabs of this view, so that when it ends all is updated without any further load
		/// </summary>
		private readonly object _initiallyLoadedLock;
		private bool _initiallyLoaded;

		#region Collection To Order

		private ReactiveList<AnimalModel> _allAnimalsReactiveList;
		/// <summary>
		/// Source list. The ordered list is derived from it and follows its changes.
		/// </summary>
		private ReactiveList<AnimalModel> AllAnimalsReactiveList
		{
			get => _allAnimalsReactiveList;
			set => this.RaiseAndSetIfChanged(ref _allAnimalsReactiveList, value);
		}

		private IReactiveDerivedList<AnimalModel> _allAnimalsReactiveOrderedList;
		/// <summary>
		/// Bound by the views. It is replaced after each reordering, and the setter raises
		/// PropertyChanged so bindings pick up the new instance.
		/// </summary>
		public IReactiveDerivedList<AnimalModel> AllAnimalsReactiveOrderedList
		{
			get => _allAnimalsReactiveOrderedList;
			set => this.RaiseAndSetIfChanged(ref _allAnimalsReactiveOrderedList, value);
		}

		#endregion

		#region Events

		public event EventHandler OnDataReady;

		/// <summary>
		/// The handler is passed in, so the event's current subscribers are read at call time. Null
		/// means nobody is subscribed.
		/// </summary>
		private void OnAlertIncrement(EventHandler h)
		{
			Log.Information("Executing OnAlertIncrement...");
			h?.Invoke(this, EventArgs.Empty);
			Log.Information("Finished OnAlertIncrement.");
		}

		private void OnNonSyncedCowIncrement(EventHandler h)
		{
			Log.Information("Executing OnNonSyncedCowIncrement...");
			h?.Invoke(this, EventArgs.Empty);
			Log.Information("Finished OnNonSyncedCowIncrement.");
		}

		#endregion

		#region Constructors

		/// <summary>
		/// alertsSyncService is optional. When null, the alert initialization and intensity
		/// re-sorting below are skipped.
		/// </summary>
		public ModuleCollectionCarouselViewModel(DataSyncService alertsSyncService = null)
		{
			Log.Information("Constructing ModuleCollectionCarouselViewModel...");

			_currentlyLoadingLock = new object();
			_currentlyLoading = false;

			_initiallyLoadedLock = new object();
			_initiallyLoaded = false;

			_alertsSyncService = alertsSyncService;


			_allAnimalsReactiveList = new ReactiveList<AnimalModel>();
			// The identity selector keeps the source's order and items.
			AllAnimalsReactiveOrderedList = _allAnimalsReactiveList.CreateDerivedCollection(selector: x => x);

			ReloadAllAnimalsFromDatabaseCommand = ReactiveCommand.CreateFromTask(ReloadAllAnimalsFromDatabase);

			InitializeCommand = ReactiveCommand.CreateFromTask(_ => InitializeAsync());

			#region RX Conditions

			// Only values defined in OrderColumn enable ordering. An out-of-range value cast to
			// the enum blocks the command.
			var canExecute = this.WhenAnyValue(
				x => x.OrderProperty,
				selector: orderProperty => Enum.IsDefined(typeof(OrderColumn), orderProperty));

			#endregion

			OrderPropertyChangedCommand = ReactiveCommand.Create(OnOrderPropertyChanged, canExecute);
			// Skip(1) drops the value WhenAnyValue emits on subscription, so ordering runs only
			// when OrderProperty actually changes.
			this.WhenAnyValue(x => x.OrderProperty).Skip(1).Select(_ => Unit.Default).InvokeCommand(OrderPropertyChangedCommand);

			_compositeDisposable = new CompositeDisposable();

			// Reading NavigateToContentPage here creates the command. Observing ThrownExceptions
			// keeps its errors away from ReactiveUI's default exception handler.
			NavigateToContentPage
				.ThrownExceptions
				.Subscribe(e => Log.Error(e, "Error while executing NavigateToContentPage"))
				.DisposeWith(_compositeDisposable);

			// IsExecuting emits false on subscription and after each run. The first emission
			// happens here, before any handler can be attached, so OnDataReady is effectively
			// raised at the end of every initialization.
			InitializeCommand
				.IsExecuting
				.Where(isExecuting => isExecuting == false)
				.Subscribe(_ => OnAlertIncrement(OnDataReady))
				.DisposeWith(_compositeDisposable);

			// Each batch of added animals re-sorts the sync service's lists by intensity.
			AllAnimalsReactiveOrderedList
				.ItemsAdded
				.Subscribe(animal => _alertsSyncService?.FilterSortListsByIntensity())
				.DisposeWith(_compositeDisposable);
		}

		/// <summary>
		/// Handlers are dropped first so no OnDataReady reaches subscribers during teardown.
		/// _compositeDisposable is nulled, so a repeat call does not dispose it again.
		/// </summary>
		public void Dispose()
		{
			OnDataReady = null;
			foreach (var list in _lists ?? new BaseAnimalListViewModel[0]) list.Dispose();
			_compositeDisposable?.Dispose();
			_compositeDisposable = null;
		}

		/// <summary>
		/// Reorders the source in place, then derives a fresh bound list. Intensity sorts
		/// descending; every other column sorts by Internal_Number ascending. OrderBy is stable, so
		/// ties keep their current order. Errors are logged and reported, never rethrown.
		/// </summary>
		private void OnOrderPropertyChanged()
		{
			Log.Information("Executing OnOrderPropertyChanged...");
			try
			{
				if (OrderProperty == OrderColumn.Intensity)
				{
					ApplyOrder(AllAnimalsReactiveList
						.OrderByDescending(x => x.Intensity)
						.ToList());
				}
				else
				{
					ApplyOrder(AllAnimalsReactiveList
						.OrderBy(x => x.Internal_Number)
						.ToList());
				}
				AllAnimalsReactiveOrderedList = AllAnimalsReactiveList.CreateDerivedCollection(selector: x => x);
			}
			catch (Exception e)
			{
				Log.Error(e, "Error while executing OnOrderPropertyChanged");
				LogExceptionHelper.LogException(e);
			}
			Log.Information("Finished OnOrderPropertyChanged.");
		}

		private ReactiveCommand<Unit, Unit> _reloadAllAnimalsFromDatabaseCommand;
		public ReactiveCommand<Unit, Unit> ReloadAllAnimalsFromDatabaseCommand
		{
			get => _reloadAllAnimalsFromDatabaseCommand;
			private set => this.RaiseAndSetIfChanged(ref _reloadAllAnimalsFromDatabaseCommand, value);
		}

		private ReactiveCommand<Unit, Unit> _initializeCommand;
		public ReactiveCommand<Unit, Unit> InitializeCommand
		{
			get => _initializeCommand;
			private set => this.RaiseAndSetIfChanged(ref _initializeCommand, value);
		}

		[ReactiveAttribute]
		public OrderColumn OrderProperty { get; set; }

		public ReactiveCommand<Unit, Unit> OrderPropertyChangedCommand
		{
			get; private set; 
		}

		private CompositeDisposable _compositeDisposable;

		#endregion


		#region Initialization

		/// <summary>
		/// Reloads first, then starts the sync service's alerts on the loaded animals. Exceptions
		/// are swallowed after logging, so InitializeCommand completes and IsExecuting still turns
		/// false.
		/// </summary>
		private async Task InitializeAsync()
		{
			Log.Debug("Executing InitializeAsync for ModuleCollectionCarousel...");
			try
			{
				// If a reload is already running, this returns at once without waiting for it.
				await ReloadAllAnimalsFromDatabaseCommand.Execute();


				if (_alertsSyncService is not null)
				{
					Log.Debug("ModuleCollectionCarousel is using it's own data_sync instance. Initiating...");
					_alertsSyncService.InitializeAlerts();
					Log.Debug("ModuleCollectionCarousel's data_sync initiated!");
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Error while initializing animals from CowListBaseViewModel");
				LogExceptionHelper.LogException(ex);
			}
		}

		#endregion

		#region ReloadFromDatabase

		/// <summary>
		/// Runs on the thread pool. A call made while another reload is running returns
		/// immediately, so awaiting it does not mean the animals are loaded.
		/// </summary>
		private Task ReloadAllAnimalsFromDatabase()
		{
			Log.Debug("Executing ReloadAllAnimalsFromDatabase on ModuleCollectionCarousel...");

			return Task.Run(async () =>
			{
				lock (_currentlyLoadingLock)
				{
					if (_currentlyLoading == true)
					{
						Log.Warning("Executing ReloadAllAnimalsFromDatabase on ModuleCollectionCarousel avoided because it's already executing.");
						return;
					}

					Log.Debug("Executing ReloadAllAnimalsFromDatabase on ModuleCollectionCarousel has ended because it's the first to do it.");
					_currentlyLoading = true;
				}

				try
				{
					// Online: sync, rebuild the lists, sync again. A failure here is only logged,
					// so the cached animals below still load.
					if (CurrentConnection.IsConnected)
					{
						Log.Debug("Internet detected. Synchronizing from the server...");
						try
						{
							await LocalDatabase.SynchronizeAsync(); //This is done only to be sure that there isn't any already changed animal in the device pending to be uploaded
															//Dont need to manually empty the collection because it will receive all server animals and we dont need to execute the sql query
							await LocalDatabase.UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync(modifuniquequery: false); //This is a long one and it acts as a thread blocker that ensures that no animal will be lost due to a null modelview
							await LocalDatabase.UpdateAllStoredAnimalListsAndReturnAnimalModelsAsync();
							await LocalDatabase.SynchronizeAsync(); //We repeat this as fast as we can to the server, in the rare case that the user has modified in other device these ones
						}
						catch (Exception ex2)
						{
							Log.Warning(ex2, "Exception ignored in AllAnimalsViewModel.cs");
						}
						Log.Debug("Synchronization of animal types has finished.");

					}
					else //There is no internet connection. Probably the app wants to be used in offline mode
					{
						Log.Warning("No internet connection available. Fallbacking to using local device cached data of animals as a final resource...");
						await LocalDatabase.UpdateAllNonStoredAnimalListsAndReturnAnimalModelsAsync(); //This is a long one and it acts as a thread blocker that ensures that no animal will be lost due to a null modelview
						await LocalDatabase.UpdateAllStoredAnimalListsAndReturnAnimalModelsAsync();
					}

					Log.Debug("Starting (final) ReloadFromDatabase of animals from cache...");
					// checkalertslist: true reads only animals whose Alerts is not null.
					var animalsFromCacheList = await LocalDatabase.GetAllAnimalsAsync(checkalertslist: true); //We get all animals (including the uploaded and not uploaded ones)
					Log.Information("Received {0} animals from the cache", animalsFromCacheList.Count);
					await RxApp.MainThreadScheduler.Yield(); //The bound list is changed on the UI thread only, where the order command enumerates it

					// An empty cache empties the bound list instead of diffing it.
					if (animalsFromCacheList.Count == 0)
					{
						Log.Warning("No animals found in cache, loading animals from demo file");
						LoadDemoAnimals();
						Log.Information("Demo animals loaded");
					}
					else
					{
						// Diff by AnimalId. Animals already shown keep their existing instances;
						// only new ids are added and missing ids removed. Example: shown {1,2,3},
						// cache {2,3,4} gives remove 1, add 4.
						var animalsToRemove = AllAnimalsReactiveList.Where(e => animalsFromCacheList.All(animalMod => animalMod.AnimalId != e.AnimalId)).ToList();
						var animalsToAdd = animalsFromCacheList.Where(e => !AllAnimalsReactiveList.Any(animalMod => e.AnimalId == animalMod.AnimalId)).ToList();

						foreach (var animalToAdd in animalsToAdd)
						{
							// Alerts are merged and intensity recalculated before the animals are
							// added, and only for new animals.
							animalToAdd.MergeRedundantAlerts();
							animalToAdd.RecalculateIntensity();
						}

						foreach (var animalToRemove in animalsToRemove)
						{
							AllAnimalsReactiveList.Remove(animalToRemove);
						}

						AllAnimalsReactiveList.AddRange(animalsToAdd);
					}
				}
				catch (Exception e)
				{
					Log.Error(e, "Error while executing ReloadFromDatabase on ModuleCollectionCarousel");
					LogExceptionHelper.LogException(e);
				}

				// Raised after every reload that was not skipped, including one that failed.
				OnAlertIncrement(OnDataReady);

				// Cleared only after OnDataReady, so a reload started from an OnDataReady handler
				// is skipped as already running.
				_currentlyLoading = false;
				Log.Debug("Finished ReloadAllAnimalsFromDatabase on ModuleCollectionCarousel.");
			});
		}

		#endregion
	}
}
