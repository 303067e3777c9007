/*
 * Builds an OfflineBradaRioApi whose Api comes from the factory registered with Splat's locator
 * and whose Database is the given connection.
 */
using System.Threading.Tasks;
using Splat;
using SQLite;

namespace BradaRio.Services
{
    public static class ServiceFactory
    {
        public static async Task<OfflineBradaRioApi> OfflineBradaRioApi(SQLiteConnection database, bool useCachedClient) =>
            new OfflineBradaRioApi { Api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance().ConfigureAwait(false), Database = database };
    }
}
