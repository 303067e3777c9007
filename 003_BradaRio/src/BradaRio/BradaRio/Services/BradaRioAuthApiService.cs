using System;
using System.Threading.Tasks;
using ReactiveUI;
using Refit;
using Xamarin.Forms;
using BradaRio.Api;
using BradaRio.Core.Models;
using BradaRio.Core.Transactions;
using BradaRio.ViewModels;
using BradaRio.Core.Interfaces;

namespace BradaRio.Services
{
    internal class BradaRioAuthApiServiceFactory : IBradaRioAuthApiServiceFactory
    {
        private IBradaRioAuthApiService _currentService;
        private readonly IApiBaseUrlService _baseUrlService;

        public BradaRioAuthApiServiceFactory(IApiBaseUrlService baseUrlService)
        {
            _baseUrlService = baseUrlService;

            _baseUrlService.OnBaseApiUrlchanged += baseUrlService_OnBaseApiUrlchanged;
        }

        private void baseUrlService_OnBaseApiUrlchanged(object sender, EventArgs e)
        {
            _currentService = null;
        }

        public async Task<IBradaRioAuthApiService> GetClientAsync()
        {
            if (_currentService != null)
                return _currentService;

            var baseApiUrl = await _baseUrlService.GetBaseApiUrlAsync();

            IBradaRioAuthApiService result;

            result = RestService.For<IBradaRioAuthApiService>(baseApiUrl);

            _currentService = result;
            return _currentService;
        }
    }
}
