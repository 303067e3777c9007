using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BradaRio.Models;
using SQLite;

namespace BradaRio.Services
{
    // The client the sync uses: the one API factory's client plus the database it fills.
    public class OfflineBradaRioApi
    {
        public IIBradaRioService Api { get; set; }
        public SQLiteConnection Database { get; set; }
        /// <summary>
        /// Returns the same instance, so calls made through Animal reach this object.
        /// </summary>
        public OfflineBradaRioApi Animal => this;

        public async Task<List<AnimalModel>> GetChangedAnimals(DateTime since, string fields)
        {
            var result = new List<AnimalModel>();
            // Pages of 500 starting at page 0. It stops on a missing or empty page, or once the
            // collected count reaches the server's Total; a Total of 1200 means pages 0, 1 and 2.
            for (var page = 0; ; page++)
            {
                // Sent in UTC with a Z suffix and invariant culture, so device locale and time
                // zone do not change the query.
                var res = await Api.GetModifiedAnimalPage(page, 500, since.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)).ConfigureAwait(false);
                result.AddRange(res?.Animals ?? new List<AnimalModel>());
                if (res?.Animals == null || res.Animals.Count == 0 || result.Count >= res.Total) return result;
            }
        }

        // The app keeps the last sync date itself; it is not posted to the server.
        public Task PostLastSyncDateValue(DateTime value)
        {
            Settings.Current.DataSync = value;
            return Task.CompletedTask;
        }
    }
}
