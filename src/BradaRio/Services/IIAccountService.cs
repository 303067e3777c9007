/*
 * Refit contract; the security call sends Api-Version 2, overriding the interface-wide 1, plus a
 * bearer authorization header.
 */
using Refit;

namespace BradaRio.Services
{
    [Headers("Api-Version: 1")]
    public interface IIAccountService
    {
        [Get("/private/security")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        System.Threading.Tasks.Task<BradaRio.Models.SecurityPageModel> GetSecurity();
    }
}
