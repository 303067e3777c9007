/*
 * Authenticates every outgoing request from the native NSUrlSession handler. On each send it
 * awaits the token delegate and sets a Bearer Authorization header. When the optional company
 * delegate returns a non-empty value, it also sets a Company-Id header, then hands the request to
 * the base handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Foundation;

namespace BradaRio.Services
{
    internal class AuthenticatedHttpClientHandler : NSUrlSessionHandler
    {
        private readonly Func<Task<string>> getToken;
        private readonly Func<string> getCompanyId;

        public AuthenticatedHttpClientHandler(Func<Task<string>> getToken, Func<string> getCompanyId = null)
        {
            this.getToken = getToken;
            this.getCompanyId = getCompanyId;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = await this.getToken().ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var companyId = getCompanyId?.Invoke();
            if (!string.IsNullOrEmpty(companyId))
            {
                // Removing before adding replaces an earlier value, because Add on its own would
                // append a second Company-Id value to a request that is sent again.
                request.Headers.Remove("Company-Id");
                request.Headers.Add("Company-Id", companyId);
            }
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
