using System;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public static class PercentageHelper
    {
        // How much of the company's herd (as last counted on the server) the database holds.
        public static Task<int> PercentageOfAnimalsSynced() => Task.Run(() =>
        {
            var stored = BradaRio.Database.Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM records WHERE Kind = 'animal'");
            // A total of 0 counts as fully synced. Integer division rounds down and the result is
            // capped at 100; 250 of 1000 stored gives 25.
            return Settings.Current.AnimalTotal == 0 ? 100 : Math.Min(100, stored * 100 / Settings.Current.AnimalTotal);
        });
    }
}
