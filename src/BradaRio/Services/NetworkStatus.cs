/*
 * Mutable values for sync progress and mobile network state, with no logic.
 */
namespace BradaRio.Services
{
    public class NetworkStatus
    {
        public bool IsBusy { get; set; }
        public bool MobileNetworkAvailable { get; set; }
        public bool MobileNetworkConnected { get; set; }
        public int PercentComplete { get; set; }
    }
}
