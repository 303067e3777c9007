using System.Linq;
using System.Threading.Tasks;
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
            var settings = await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance()).GetSettings();
            var parameters = settings.Categories?.FirstOrDefault(c => c.Name == "FarmParameters")?.Settings;
            int? Get(string type) => (int?)parameters?.FirstOrDefault(p => p.Type == type)?.Value;

            Configurator.FreshCowsDilDefault = Get("FreshCowsMinDil") ?? Configurator.FreshCowsDilDefault;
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
