/*
 * Loads the selected company's farm parameters into Configurator's static properties. They come
 * from the server's settings or, when that request fails, from the settings rows stored in SQLite.
 * A missing parameter keeps its previous value, except the minimum days in milk, which becomes 1
 * when no default was ever found.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.Migration.SQLite.Production;
using BradaRio.Models;
using Splat;

namespace BradaRio.Services
{
    // Farm parameters of the selected company, read from the server's settings (category "FarmParameters").
    public static class Configurator
    {
        public static int FreshCowsMinDaysInMilk { get; set; }

        public static int FreshCowsMaxDaysInMilk { get; set; }

        public static int? FreshCowsDilDefault { get; set; }

        public static int CloseUpDays { get; set; } = 21;
    }

    public static class ConfiguratorService
    {
        public static async Task GetFarmParameters()
        {
            Func<string, int?> Get;
            try
            {
                var settings = await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance()).GetSettings();
                var parameters = settings.Categories?.FirstOrDefault(c => c.Name == "FarmParameters")?.Settings;
                // Get looks a parameter up by type in whichever source succeeded, and returns null
                // when the category or the type is absent.
                Get = type => (int?)parameters?.FirstOrDefault(p => p.Type == type)?.Value;
            }
            catch (Exception ex)
            {
                // Without the server: the farm parameters the last sync stored (as LimitContactModel reads them).
                LogHost.Default.Warn(ex, "Unable to load the farm parameters, using the stored ones.");
                // The table may not exist before a first sync, so it is created before it is read.
                Factory.SQLite.Connection.CreateTable<Setting>();
                var stored = Factory.SQLite.Connection.Table<Setting>().Where(s => s.Category == "FarmParameters").ToList();
                Get = type => (int?)stored.FirstOrDefault(p => p.Type == type)?.Value;
            }

            Configurator.FreshCowsDilDefault = Get("FreshCowsMinDil") ?? Configurator.FreshCowsDilDefault;
            // Example: a FreshCowsMinDil of 5 makes both the default and the minimum 5; with no
            // value ever found, the minimum becomes MIN_DIL_VALUE_IN_SW_CONFIG, which is 1.
            Configurator.FreshCowsMinDaysInMilk = Configurator.FreshCowsDilDefault ?? Utilities.NumberExtensions.MIN_DIL_VALUE_IN_SW_CONFIG;
            Configurator.FreshCowsMaxDaysInMilk = Get("FreshCowsMaxDil") ?? Configurator.FreshCowsMaxDaysInMilk;
            Configurator.CloseUpDays = Get("CloseUpDays") ?? Configurator.CloseUpDays;
        }
    }
}

namespace BradaRio.Utilities
{
    public static class NumberExtensions
    {
        public const int MIN_DIL_VALUE_IN_SW_CONFIG = 1;
    }
}
