/*
 * Builds Refit clients for the service interfaces and caches the main one, clearing that cache
 * whenever the base API URL changes so the next request builds a client against the new address.
 * The constructor wires the URL-change handler and sets up lazy clients that block on asynchronous
 * client creation the first time they are read.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using Polly;
using ReactiveUI;
using Refit;

namespace BradaRio.Services
{
    public partial class BradaRioApiServiceFactory : IBradaRioApiServiceFactory
    {
        private readonly IAuthenticationService _authenticationService;
        private IIBradaRioService _currentService;

        private IApiBaseUrlService _baseUrlService;

        public BradaRioApiServiceFactory(IApiBaseUrlService baseUrlService, IAuthenticationService authenticationService)
        {
            _baseUrlService = baseUrlService;
            _baseUrlService.OnBaseApiUrlChanged += baseUrlService_OnBaseApiUrlChanged;
            _authenticationService = authenticationService;
            Current = this;
            // Blocking on GetResult happens only when Value is first read; the Lazy then keeps and
            // returns that same instance.
            _lazyAnimal = new Lazy<IIBradaRioService>(() => GetCurrentAPIServiceAsync().GetAwaiter().GetResult());
            _lazyAccount = new Lazy<IIAccountService>(() => RestService.For<IIAccountService>(CreateHttpClientAsync().GetAwaiter().GetResult(), RefitSettings));
        }

        private void baseUrlService_OnBaseApiUrlChanged(object sender, EventArgs e)
        {
            // Setting the cache to null makes GetCurrentAPIServiceAsync build a fresh client with
            // the updated URL on its next call.
            if(_currentService != null)
            {
                _currentService = null;
            }
        }

        public async Task<IIBradaRioService> GetCurrentAPIServiceAsync()
        {
            if (_currentService != null)
            {
                return _currentService;
            }

            _currentService = RestService.For<IIBradaRioService>(await CreateHttpClientAsync().ConfigureAwait(false), RefitSettings);

            return _currentService;
        }
    }
}
