using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using BradaRio.Core.Interfaces;
using BradaRio.Models;

namespace BradaRio.Services
{
    public class DataSyncService : IEnableLogger
    {
        private readonly IAuthenticationService _authenticationService;

        public event EventHandler OnSynchronized;

        private List<AnimalModel> _animals = new List<AnimalModel>();

        // The animals with an alert, the strongest first.
        public IReadOnlyList<AnimalModel> AlertedAnimals { get; private set; } = new List<AnimalModel>();

        public DataSyncService(
            IBackgroundSyncService syncService,
            IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            syncService.OnTriggered += syncService_OnTriggered;
        }

        private void syncService_OnTriggered(object sender, WaitUntilTasksEventArgs args)
        {
            args.WaitUntil(async () =>
            {
                try
                {
                    await _authenticationService.SynchronizeAsync().ConfigureAwait(false);
                    OnSynchronized?.Invoke(this, null);
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex);
                }
            });
        }

        // Loads the selected company's animals with their alerts from the server, then sorts them.
        public void InitializeAlerts()
        {
            Task.Run(async () =>
            {
                try
                {
                    var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance().ConfigureAwait(false);
                    var animals = await api.GetAnimalModels().ConfigureAwait(false);
                    var alerts = (await api.GetAlerts().ConfigureAwait(false)).ToLookup(a => a.AnimalId);
                    foreach (var animal in animals)
                    {
                        animal.Alerts = (animal.Alerts ?? new List<AlertModel>()).Concat(alerts[animal.IdAnimal]).ToList();
                        animal.MergeRedundantAlerts();
                        animal.RecalculateIntensity();
                    }
                    _animals = animals;
                    FilterSortListsByIntensity();
                    OnSynchronized?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex);
                }
            });
        }

        public void FilterSortListsByIntensity()
        {
            AlertedAnimals = _animals.Where(a => a.Intensity > 0).OrderByDescending(a => a.Intensity).ToList();
        }
    }
}
