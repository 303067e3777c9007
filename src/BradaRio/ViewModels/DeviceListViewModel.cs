/*
 * Lists devices, either the top-level ones or the children of a parent device, and navigates into
 * a child list or an animal's event page. At construction a fetch command loads every device into
 * _deviceDatabase. When the fetch completes, the completion handler picks ReferenceDeviceList (the
 * parent's children, or all devices), sets Title according to whether any emitter is present, and
 * builds DevicesList filtered and sorted by SearchTerm. It then re-filters on later SearchTerm
 * changes. Replacing DevicesList raises ParentDevices, which groups rows with their children. A
 * fetch runs on the main thread at construction and through ForceReload.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive;
using Xamarin.Forms;
using Akavache;
using Polly;
using BradaRio.Utilities;
using BradaRio.Services;
using BradaRio.Models;
using BradaRio.Enums;
using Splat;
using System.Diagnostics.CodeAnalysis;

namespace BradaRio.ViewModels
{
    public class DeviceListViewModel : ReactiveObject
    {
        private ReactiveCommand<Unit, Unit> _deviceDatabaseFetchCommand;
        private string _prevSearchTerm = null;
        /// <summary>
        /// Holds every device from the last fetch and is replaced on each fetch. Child lookups in
        /// ParentDevices and DeviceSelected use it, not only the filtered list.
        /// </summary>
        private List<DeviceModel> _deviceDatabase = new List<DeviceModel>();
        private IDisposable _searchSubscription;
        /// <summary>
        /// Null for the root list. When set, ParentDevices keeps every DevicesList entry instead of
        /// only those without a parent id.
        /// </summary>
        private readonly DeviceModel _parentDevice;

        [Reactive]
        public string Title { get; set; }
        [Reactive]
        public string Icon { get; set; }
        [Reactive]
        public ReactiveObservableCollection<DeviceModel> DevicesList { get; set; }
        public ReactiveCommand<Unit, Unit> DeviceDatabaseFetchCommand {
            get => _deviceDatabaseFetchCommand;
            private set
            {
                _deviceDatabaseFetchCommand = value;
            }
        }
        /// <summary>
        /// Starts true and is set false only when the fetch completes or fails. While it is true,
        /// the SearchTerm subscription ignores changes.
        /// </summary>
        [Reactive]
        public bool IsRefreshing { get; set; } = true;
        [Reactive]
        public string SearchTerm { get; set; }

        public ICollection<DeviceModel> ReferenceDeviceList { get; private set; }
        public Command ForceReload { get; private set; }

        // The rows of this page: the top-level devices, or the children of the parent device.
        public IEnumerable<ParentDeviceModel> ParentDevices => (DevicesList ?? Enumerable.Empty<DeviceModel>())
            .Where(d => _parentDevice != null || string.IsNullOrEmpty(d.ParentDeviceId))
            .Select(d => new ParentDeviceModel { Id = d.Id, Name = d.Name, ParentDeviceId = d.ParentDeviceId, DeviceType = d.DeviceType, Animal = d.Animal, Children = _deviceDatabase.Where(c => c.ParentDeviceId == d.Id).ToList() })
            .ToList();

        /// <summary>
        /// A row with children opens a new list page for them. A row without children is handled
        /// like any device through DeviceSelected.
        /// </summary>
        public void ParentDeviceSelected(ParentDeviceModel parentDevice)
        {
            if (parentDevice.Children.Any())
            {
                // The passed children serve only as the initial reference list. The new view model
                // fetches again and, on completion, replaces ReferenceDeviceList with the devices
                // whose ParentDeviceId equals this device's Id.
                Push(new Views.DeviceListPage(new DeviceListViewModel(parentDevice, parentDevice.Children), Locator.Current.GetService<IAuthorizationService>()));
            }
            else
            {
                DeviceSelected(parentDevice);
            }
        }

        /// <summary>
        /// Checks the whole fetched set for children first, then falls back to the animal's event
        /// page. A device with neither children nor an animal does nothing.
        /// </summary>
        public void DeviceSelected(DeviceModel device)
        {
            if (_deviceDatabase.Any(d => d.ParentDeviceId == device.Id))
            {
                Push(new Views.DeviceListPage(new DeviceListViewModel(device), Locator.Current.GetService<IAuthorizationService>()));
            }
            else if (device.Animal != null)
            {
                Push(new Views.CowEventsPage(device.Animal));
            }
        }

        /// <summary>
        /// Fire-and-forget: callers return before navigation finishes.
        /// </summary>
        private static async void Push(Page page) => await Views.Nav.Push(page);

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
        public DeviceListViewModel(
            DeviceModel parentDevice = null,
            ICollection<DeviceModel> referenceDeviceList = null
            )
        {
            ReferenceDeviceList = referenceDeviceList;
            _parentDevice = parentDevice;
            // ParentDevices is computed on read, so it needs a manual change notification each
            // time DevicesList is replaced.
            this.WhenAnyValue(x => x.DevicesList).Subscribe(_ => this.RaisePropertyChanged(nameof(ParentDevices)));

            IObservable<bool> getCanExecuteObservably()
            {
                return this.WhenAnyValue(x => x.IsRefreshing)
                    .StartWith(false)
                    .Select(x => !x);
            }

            this.DeviceDatabaseFetchCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
            {
                // Assigns the field inside the command so the completion handler can read it. The
                // boolean result is discarded when it is mapped to Unit.
                _deviceDatabase = await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance()).GetDeviceModels();

                return _deviceDatabase.Count > 0;
            }).Select(x => Unit.Default), getCanExecuteObservably());

            this.DeviceDatabaseFetchCommand.ThrownExceptions.Subscribe(ex => {
                this.Log().Error(ex, "Unable to load the devices");
                this.IsRefreshing = false;
            });

            this.DeviceDatabaseFetchCommand.Subscribe(x => {
                // Cleared first so the SearchTerm subscription created below is not filtered out.
                this.IsRefreshing = false;

                var tempCollection = new ReactiveObservableCollection<DeviceModel>();

                if (parentDevice != null)
                {
                    // Keeps devices whose ParentDeviceId exactly equals the parent's Id. Entries
                    // with a null or empty parent id are skipped.
                    foreach (var device in _deviceDatabase.Where(d => (!String.IsNullOrEmpty(d.ParentDeviceId) && d.ParentDeviceId.Equals(parentDevice.Id))))
                    {
                        tempCollection.Add(device);
                    }

                    ReferenceDeviceList = tempCollection;
                }
                else
                {
                    ReferenceDeviceList = _deviceDatabase
                        .ToList();
                }

                // With an empty reference list, Title, DevicesList and the previous search
                // subscription are left as they were.
                if (ReferenceDeviceList != null && ReferenceDeviceList.Any())
                {
                    // Any emitter in the reference list selects the first resource as the title;
                    // otherwise the devices entry is used.
                    this.Title = ReferenceDeviceList.Where(d => d.DeviceType == DeviceType.Emitter).Count() > 0
                        ? $"{Translations.AppResources.mnenu_entry_cml}"
                        : $"{Translations.AppResources.menu_entry_devices}";

                    // Disposes the previous subscription so a repeated fetch does not leave two
                    // subscriptions writing DevicesList.
                    _searchSubscription?.Dispose();
                    {
                        var initialSearch = default(string);
                        // Each device type is matched and sorted by a different field: emitters by
                        // the animal's organization name, smart receivers by device name, and
                        // Ruminact devices by animal number as text. Other types fail every
                        // condition and are excluded. Sorting is by string, so animal number "100"
                        // comes before "25".
                        DevicesList = new ReactiveObservableCollection<DeviceModel>(ReferenceDeviceList
                            .Where(d => (d.DeviceType == DeviceType.Emitter && (d.Animal?.Organization?.Name).ContainsIgnoreCase(SearchTerm))
                                || (d.DeviceType == DeviceType.SmartReceiver && d.Name.ContainsIgnoreCase(SearchTerm))
                                || (d.DeviceType == DeviceType.Ruminact && (d.Animal?.AnimalNr.ToString()).ContainsIgnoreCase(SearchTerm)))
                            .OrderBy(d => d.DeviceType == DeviceType.Emitter ? d.Animal?.Organization?.Name
                                : d.DeviceType == DeviceType.SmartReceiver ? d.Name
                                : d.DeviceType == DeviceType.Ruminact ? d.Animal?.AnimalNr.ToString()
                                : initialSearch)
                            .ToList());

                        // WhenAnyValue emits the current term on subscribe, so the list is rebuilt
                        // once immediately and again on every later change, using the same filter
                        // and order as above.
                        _searchSubscription = this.WhenAnyValue(x => x.SearchTerm)
                            .Where(_ => !IsRefreshing)
                            .Subscribe(filterQuery => {
                                DevicesList = new ReactiveObservableCollection<DeviceModel>(ReferenceDeviceList
                                .Where(d => (d.DeviceType == DeviceType.Emitter && (d.Animal?.Organization?.Name).ContainsIgnoreCase(SearchTerm))
                                    || (d.DeviceType == DeviceType.SmartReceiver && d.Name.ContainsIgnoreCase(SearchTerm))
                                    || (d.DeviceType == DeviceType.Ruminact && (d.Animal?.AnimalNr.ToString()).ContainsIgnoreCase(SearchTerm)))
                                .OrderBy(d => d.DeviceType == DeviceType.Emitter ? d.Animal?.Organization?.Name
                                    : d.DeviceType == DeviceType.SmartReceiver ? d.Name
                                    : d.DeviceType == DeviceType.Ruminact ? d.Animal?.AnimalNr.ToString()
                                    : initialSearch)
                                .ToList());
                            });
                    }
                }
            });

            // Swallows errors in the subscriber, because failures are logged and clear
            // IsRefreshing through ThrownExceptions.
            ForceReload = new Command(() => DeviceDatabaseFetchCommand.Execute().Subscribe(x => {}, ex => {}));

            // Posts the first fetch to the main thread so the handlers that set bound properties
            // run there.
            Device.BeginInvokeOnMainThread(() => DeviceDatabaseFetchCommand.Execute().Subscribe(x => {}, ex => {}));
        }
    }
}
