/*
 * Extension methods that turn the service's paged and nested responses into flat lists. Animals,
 * devices and alerts are fetched in pages of 5000, with the page index taken from how many items
 * are already collected. Groups and physical groups are copied from one call, and settings are
 * flattened into one entry per setting tagged with its category.
 */
using BradaRio.Core;
using BradaRio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;

namespace BradaRio.Services
{
    [LocalizableAttribute(false)]
    public static class BradaRioServiceExtension
    {
        /// <summary>
        /// Page size sent with each paged request, and the divisor that turns the running item
        /// count into the next page index.
        /// </summary>
        private const int batchSize = 5000;
        public static async Task<List<AnimalModel>> GetAnimalModels(this IIBradaRioService service)
        {
            var result = new List<AnimalModel>();
            int currentCount = 0;
            do
            {
                // Example: after two full pages currentCount is 10000, so 10000 / 5000 requests
                // page 2.
                var res = await service.GetAnimalPage(currentCount / batchSize, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.Animals);
                currentCount = result.Count;

                // Stops once the collected count reaches the reported total, or on an empty page
                // so a total the server never delivers can't loop forever.
                if (res.Total <= currentCount || res.Animals.Count == 0) break;


            } while (true);

            return result;
        }

        public static async Task<List<DeviceModel>> GetDeviceModels(this IIBradaRioService service)
        {
            var result = new List<DeviceModel>();
            int currentCount = 0;
            do
            {
                var res = await service.GetSystemStatusPage(currentCount / batchSize, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.DevicesDto.Results);
                currentCount = result.Count;

                // The total here is the nested devices object's Count, not a Total field.
                if (res.DevicesDto.Count <= currentCount || res.DevicesDto.Results.Count == 0) break;


            } while (true);

            return result;
        }

        public static async Task<List<AlertModel>> GetAlerts(this IIBradaRioService service)
        {
            var result = new List<AlertModel>();
            int currentCount = 0;
            do
            {
                var res = await service.GetAlertPage(currentCount / batchSize, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.Alerts);
                currentCount = result.Count;

                if (res.Total <= currentCount || res.Alerts.Count == 0) break;


            } while (true);

            return result;
        }

        public static async Task<List<GroupModel>> GetGroupModels(this IIBradaRioService service)
        {
            var result = new List<GroupModel>();

            var res = await service.GetGroups().ConfigureAwait(continueOnCapturedContext: false);

            result.AddRange(res);
            return result;
        }

        public static async Task<List<Setting>> GetSettings(this IIBradaRioService service)
        {
            var result = await service.GetSettings().ConfigureAwait(continueOnCapturedContext: false);

            // Missing categories give an empty list rather than failing in SelectMany.
            if (result.Categories == null)
            {
                return new List<Setting>();
            }

            // Each setting is paired with its category, so a category holding three settings
            // yields three entries sharing its Name.
            var settings = result.Categories
                .SelectMany(x => x.Settings,
                    (x, y) => new Setting { Category = x.Name, Type = y.Type, Value = y.Value });
            return settings.ToList();
        }

        public static async Task<List<PhysicalGroupModel>> GetPhysicalGroups(this IIBradaRioService service)
        {
            var result = new List<PhysicalGroupModel>();

            var res = await service.GetPhysicalGroups().ConfigureAwait(continueOnCapturedContext: false);

            result.AddRange(res.Groups);
            return result;
        }
    }
}
