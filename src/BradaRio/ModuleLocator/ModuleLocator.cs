/*
 * Gives static access to services: the API service from the factory registered in Splat, one
 * shared JsonFileService, and the registered authorization service.
 */
using System.Threading.Tasks;
using BradaRio.Services;
using Splat;

namespace ModuleLocator
{
    public static class ModuleLocator
    {
        /// <summary>
        /// With no factory registered this is a null task rather than a task of null, so awaiting
        /// it throws.
        /// </summary>
        public static Task<IIBradaRioService> Service => Locator.Current.GetService<IBradaRioApiServiceFactory>()?.GetInstance();

        public static BradaRio.ViewModels.JsonFileService JsonService { get; } = new BradaRio.ViewModels.JsonFileService();

        public static class Services
        {
            public static IAuthorizationService AuthorizationService => Locator.Current.GetService<IAuthorizationService>();
        }
    }
}
