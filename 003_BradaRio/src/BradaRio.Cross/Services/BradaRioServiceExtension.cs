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
        private const int batchSize = 5000;
        public static async Task<List<AnimalModel>> GetAnimalModels(this IIBradaRioService service)
        {
            var result = new List<AnimalModel>();
            int currentCount = 0;
            do
            {
                var res = await service.GetAnimalModels(currentCount, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.Animals);
                currentCount = result.Count;

                if (res.Count <= currentCount) break;


            } while (true);

            return result;
        }

        public static async Task<List<DeviceModel>> GetDeviceModels(this IIBradaRioService service)
        {
            var result = new List<DeviceModel>();
            int currentCount = 0;
            do
            {
                var res = await service.GetDeviceModels(currentCount, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.Results);
                currentCount = result.Count;

                if (res.Count <= currentCount) break;


            } while (true);

            return result;
        }

        public static async Task<List<AlertModel>> GetAlerts(this IIBradaRioService service)
        {
            var result = new List<AlertModel>();
            int currentCount = 0;
            do
            {
                var res = await service.GetAlerts(currentCount, batchSize).ConfigureAwait(continueOnCapturedContext: false);

                result.AddRange(res.Alerts);
                currentCount = result.Count;

                if (res.Count <= currentCount) break;


            } while (true);

            return result;
        }

        public static async Task<List<GroupModel>> GetGroupModels(this IIBradaRioService service)
        {
            var result = new List<GroupModel>();

            var res = await service.GetGroupModels().ConfigureAwait(continueOnCapturedContext: false);

            result.AddRange(res);
            return result;
        }

        public static async Task<List<Setting>> GetSettings(this IIBradaRioService service)
        {
            var result = await service.GetAllSettings().ConfigureAwait(continueOnCapturedContext: false);

            if (result.SettingsCategories == null)
            {
                return new List<Setting>();
            }

            var settings = result.SettingsCategories
                .SelectMany(x => x.Settings,
                    (x, y) => new Setting(y) { CategoryId = x.Id });
            return settings.ToList();
        }

        public static async Task<List<PhysicalGroupModel>> GetPhysicalGroups(this IIBradaRioService service)
        {
            var result = new List<PhysicalGroupModel>();

            var res = await service.GetPhysicalGroupModels().ConfigureAwait(continueOnCapturedContext: false);

            result.AddRange(res.PhysicalGroups);
            return result;
        }
    }
}
