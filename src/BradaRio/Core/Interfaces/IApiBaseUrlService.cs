/*
 * Declares asynchronous reads and writes of the API's base URL, plus an event through which
 * listeners learn of changes.
 */
using System;
using System.Threading.Tasks;

namespace BradaRio.Core.Interfaces
{
    public interface IApiBaseUrlService
    {
        event EventHandler OnBaseApiUrlChanged;

        Task<string> GetApiBaseUrlAsync();

        Task<string> GetBaseApiUrlAsync();

        Task SetApiBaseUrlAsync(string url);
    }
}
