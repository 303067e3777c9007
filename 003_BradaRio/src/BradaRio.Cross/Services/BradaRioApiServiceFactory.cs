using System;
using System.Threading.Tasks;
using BradaRio.Core;
using BradaRio.Core.Interfaces;
using Polly;
using ReactiveUI;
using Refit;

namespace BradaRio.Services
{
    internal class BradaRioApiServiceFactory : IBradaRioApiServiceFactory
    {
        private readonly IAuthenticationService _authenticationService;
        private IIBradaRioService _currentService;

        private IApiBaseUrlService _baseUrlService;

        public BradaRioApiServiceFactory(IApiBaseUrlService baseUrlService, IAuthenticationService authenticationService)
        {
            _baseUrlService = baseUrlService;
            _baseUrlService.OnBaseApiUrlchanged += baseUrlService_OnBaseApiUrlchanged;
            _authenticationService = authenticationService;
        }

        private void baseUrlService_OnBaseApiUrlchanged(object sender, EventArgs e)
        {
            if(_currentService != null)
            {
                _currentService.BaseUrl = this._baseUrlService.GetApiBaseUrlAsync().GetAwaiter().GetResult();
            }
        }

        public async Task<IIBradaRioService> GetCurrentAPIServiceAsync()
        {
            if (_currentService != null)
            {
                _currentService.BaseUrl = await _baseUrlService.GetApiBaseUrlAsync();

                return _currentService;
            }

            _currentService = new ApiService(await _baseUrlService.GetApiBaseUrlAsync());

            return _currentService;
        }
    }
}
