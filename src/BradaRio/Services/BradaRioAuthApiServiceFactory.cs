/*
 * Builds a Refit client for the authentication API and caches it. The cache is dropped whenever
 * the base URL service reports a new URL, so the next GetClientAsync call builds a client for that
 * URL. The token request asks for a client through this same cache.
 */
using System;
using System.Collections.Generic;
using BradaRio.Models;
using System.Threading.Tasks;
using ReactiveUI;
using Refit;
using Xamarin.Forms;
using BradaRio.Core.Models;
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

            _baseUrlService.OnBaseApiUrlChanged += baseUrlService_OnBaseApiUrlChanged;
        }

        /// <summary>
        /// Clearing the cache here is enough, because GetClientAsync only rebuilds the client when
        /// _currentService is null.
        /// </summary>
        private void baseUrlService_OnBaseApiUrlChanged(object sender, EventArgs e)
        {
            _currentService = null;
        }

        public async Task<IBradaRioAuthApiService> GetClientAsync()
        {
            if (_currentService != null)
                return _currentService;

            var baseApiUrl = await _baseUrlService.GetBaseApiUrlAsync();

            // Uses the shared Refit settings from the main API factory, so both clients serialize
            // payloads the same way.
            _currentService = RestService.For<IBradaRioAuthApiService>(baseApiUrl, BradaRioApiServiceFactory.RefitSettings);
            return _currentService;
        }

        /// <summary>
        /// An alias for GetClientAsync, so it returns the same cached client.
        /// </summary>
        public Task<IBradaRioAuthApiService> GetInstance() => GetClientAsync();

        // OAuth2 password grant: POST /token with a form body.
        public async Task<AccessTokenModel> GetBradaRioAuthApiServiceAsync(string username, string password)
        {
            var client = await GetClientAsync().ConfigureAwait(false);
            return await client.GetToken(new Dictionary<string, object> { ["grant_type"] = "password", ["username"] = username, ["password"] = password }).ConfigureAwait(false);
        }
    }
}
