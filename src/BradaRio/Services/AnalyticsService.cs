/*
 * Sends named events with key/value fields to App Center Analytics, but only after the
 * authentication service reports a signed-in user; otherwise the event is dropped.
 */
using System.Threading.Tasks;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Configuration;
using Splat;

namespace BradaRio.Services
{
    public class AnalyticsService : IAnalyticsService, IEnableLogger
    {
        private readonly CpuMarkService _cpuMarkService;
        private readonly IAuthenticationService _authenticationService;
        public AnalyticsService(IAuthenticationService authenticationService, CpuMarkService cpuMarkService, IConfiguration configuration)
        {
            _authenticationService = authenticationService;
            _cpuMarkService = cpuMarkService;
        }

        /// <summary>
        /// The check is awaited on every call, so events are sent asynchronously after this method
        /// has returned to its caller.
        /// </summary>
        public async void Track(string name, params (string key, string value)[] fields)
        {
            var allow = await _authenticationService.IsAuthenticated().ConfigureAwait(false);
            
            if(!allow)
                return;
            
            // Fields become a dictionary keyed by each tuple's key, so a repeated key makes
            // ToDictionary throw.
            Analytics.TrackEvent(name, fields.ToDictionary(f => f.key, f => f.value));
        }
    }
}
