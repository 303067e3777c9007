/*
 * Builds the HttpClient behind the API service. The base address comes from the URL service each
 * time a client is created. When an authentication service exists, each request goes through a
 * handler that is given the access-token getter and the selected company's identifier.
 * SelectCompany checks the company against the server's list before passing it on.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace BradaRio.Services
{
    // The one way to the client: base URL from IApiBaseUrlService, token and selected company from IAuthenticationService on each request.
    public partial class BradaRioApiServiceFactory
    {
        public static readonly RefitSettings RefitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        public static BradaRioApiServiceFactory Current { get; private set; }

        public Task<IIBradaRioService> GetInstance() => GetCurrentAPIServiceAsync();

        public Task<IIBradaRioService> GetServiceAsync() => GetCurrentAPIServiceAsync();

        public Task Reset()
        {
            // This only drops the held service; nothing is rebuilt here.
            _currentService = null;
            return Task.CompletedTask;
        }

        public async Task SelectCompany(string companyId)
        {
            var companies = await (await GetCurrentAPIServiceAsync().ConfigureAwait(false)).GetCompanies().ConfigureAwait(false);
            // A missing company, or no company list at all, throws instead of selecting anything.
            var company = companies.Companies?.FirstOrDefault(c => c.Identifier == companyId)
                ?? throw new ArgumentException($"No access to company {companyId}.", nameof(companyId));
            await _authenticationService.SelectCompany(company).ConfigureAwait(false);
        }

        private HttpMessageHandler GetHttpMessageHandler()
        {
            return _authenticationService != null
                ? new AuthenticatedHttpClientHandler(_authenticationService.GetValidAccessToken, () => _authenticationService.CurrentCompany?.Identifier)
                : new HttpClientHandler();
        }

        private async Task<HttpClient> CreateHttpClientAsync()
        {
            // A null or relative URL from the URL service makes the Uri constructor throw.
            return new HttpClient(GetHttpMessageHandler())
            {
                BaseAddress = new Uri(await _baseUrlService.GetApiBaseUrlAsync().ConfigureAwait(false)),
                Timeout = TimeSpan.FromMinutes(3)
            };
        }
    }
}
