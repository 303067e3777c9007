/*
 * Shared static helpers: one app-wide AnimalsWebserviceCall that every caller reuses, a
 * connectivity check, physical groups as an observable, and date formatting for the API.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;
using BradaRio.Models;
using Plugin.Connectivity;

namespace BradaRio.ViewModels
{
    public static class RxPatterns
    {
        /// <summary>
        /// This single instance lets all screens share one running load and one CallStatus.
        /// </summary>
        public static AnimalsWebserviceCall WebserviceCall { get; } = new AnimalsWebserviceCall();

        public static bool IsConnected => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Emits each fetched group as its own item. A null group list emits nothing and then
        /// completes.
        /// </summary>
        public static IObservable<PhysicalGroupModel> PhysicalGroups() =>
            Observable.FromAsync(async () => (await (await ModuleLocator.ModuleLocator.Service).GetPhysicalGroups()).Groups)
                .SelectMany(groups => groups ?? new List<PhysicalGroupModel>());

        /// <summary>
        /// The date is converted to UTC first, so 14:05:09 at +02:00 is written with the time
        /// 12:05:09 and a Z suffix.
        /// </summary>
        public static string ApiDate(DateTimeOffset date) => date.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }
}
